/*
 * Typed form of the command: the action and predicate receive a T, and the object-typed ICommand
 * members convert the WPF parameter before calling them. Subscribers get notified both by
 * CommandManager.RequerySuggested and by NotifyCanExecuteChanged.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace belreren.Classes
{
    public sealed class RelayCommand<T> : IRelayCommand<T>, IRelayCommand, ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute) : this(execute, new Predicate<T>(RelayCommand<T>.DefaultCanExecute))
        {
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            // A null action throws here. A null predicate is kept and makes both CanExecute
            // overloads return false.
            _execute = (execute ?? throw new ArgumentNullException("execute"));
            _canExecute = canExecute;
        }

        private event EventHandler CanExecuteChangedInternal;

        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
                CanExecuteChangedInternal += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                CanExecuteChangedInternal -= value;
            }
        }

        public void NotifyCanExecuteChanged()
        {
            CanExecuteChangedInternal?.Invoke(this, EventArgs.Empty);
        }

        private static bool DefaultCanExecute(T parameter)
        {
            return true;
        }

        public void Execute(T parameter)
        {
            _execute(parameter);
        }

        public void Execute(object parameter)
        {
            // Null maps to default(T), for example 0 when T is int. A non-null parameter of
            // another type makes the cast throw InvalidCastException.
            _execute(parameter == null ? default : (T)parameter);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool CanExecute(T parameter)
        {
            return this._canExecute != null && _canExecute(parameter);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool CanExecute(object parameter)
        {
            // Follows the same null-to-default rule as Execute, so a null parameter reaches the
            // predicate as default(T).
            return this._canExecute != null && _canExecute(parameter == null ? default : (T)parameter);
        }
    }
}
