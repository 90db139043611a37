/*
 * An ICommand that can re-raise its can-execute check on demand, plus a variant that takes a typed
 * parameter.
 */
using System.Windows.Input;

namespace belreren.Classes
{
    public interface IRelayCommand : ICommand
    {
        void NotifyCanExecuteChanged();
    }

    public interface IRelayCommand<in T> : IRelayCommand
    {
        void Execute(T parameter);

        bool CanExecute(T parameter);
    }
}
