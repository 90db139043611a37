/*
 * Wraps a parameterless action as a WPF ICommand. Each CanExecuteChanged subscriber is registered
 * with both CommandManager.RequerySuggested and a private event. It therefore fires on WPF's
 * global requery and also when NotifyCanExecuteChanged is called.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace belreren.Classes
{
    public sealed class RelayCommand : IRelayCommand, ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute) : this(execute, new Func<bool>(DefaultCanExecute))
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            // A null action throws at construction, so Execute needs no null check.
            _execute = (execute ?? throw new ArgumentNullException("execute"));
            // A null predicate is allowed and makes CanExecute return false.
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

        private static bool DefaultCanExecute()
        {
            return true;
        }

        /// <summary>
        /// The command parameter is ignored.
        /// </summary>
        public void Execute(object parameter)
        {
            _execute();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool CanExecute(object parameter)
        {
            return this._canExecute != null && _canExecute();
        }
    }
}
