/*
 * Turns a delegate into a WPF ICommand. The explicit interface members forward to internal virtual
 * Execute and CanExecute, so they can be overridden without exposing them publicly. A command with
 * no predicate can always execute. CanExecuteChanged subscribers are kept in one combined
 * delegate.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace GALMENIX
{
    public class DelegateCommand : ICommand
    {
        internal DelegateCommand()
        {
        }

        public DelegateCommand(Action<object> execute)
        {
            // A null execute action is rejected here, so Execute never has to check it.
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = null;
        }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            // canExecute may be null, and CanExecute then returns true for every parameter.
            _canExecute = canExecute;
        }

        internal virtual void Execute(object parameter)
        {
            _execute(parameter);
        }

        void System.Windows.Input.ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        internal virtual bool CanExecute(object parameter)
        {
            return _canExecute == null ? true : _canExecute(parameter);
        }

        bool System.Windows.Input.ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        internal virtual Action<object> _execute { get; set; }

        internal virtual Predicate<object> _canExecute { get; set; }

        private EventHandler _canExecuteChanged;

        event EventHandler System.Windows.Input.ICommand.CanExecuteChanged
        {
            add { add_CanExecuteChanged(value); }
            remove { remove_CanExecuteChanged(value); }
        }

        [System.Runtime.CompilerServices.SpecialName()]
        internal virtual void add_CanExecuteChanged(EventHandler value)
        {
            // Delegate.Combine returns a new delegate, so the field is replaced rather than
            // changed in place. Combining with a null field just yields value.
            _canExecuteChanged = (EventHandler)Delegate.Combine(_canExecuteChanged, value);
        }

        [System.Runtime.CompilerServices.SpecialName()]
        internal virtual void remove_CanExecuteChanged(EventHandler value)
        {
            // Removing a handler that was never added leaves the delegate unchanged, and removing
            // the last one sets the field to null.
            _canExecuteChanged = (EventHandler)Delegate.Remove(_canExecuteChanged, value);
        }
    }
}
