/*
 * Wraps a delegate as a WPF ICommand, with an optional predicate that WPF re-queries through
 * CommandManager.
 */
using System;
using System.Windows.Input;

namespace pelriLin.Pages.IM.IMCommon
{
    public class IMCommand : ICommand
    {
        /// <summary>
        /// Leaves both delegates null, so CanExecute is always true and Execute does nothing.
        /// </summary>
        public IMCommand() { }

        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;
        public IMCommand(Action<object> execute) : this(execute, null) { }
        public IMCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute is null");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to RequerySuggested only when a predicate exists; without one
            // the answer never changes, so there is nothing to re-query.
            add { if (_canExecute != null) CommandManager.RequerySuggested += value; }
            remove { if (_canExecute != null) CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute?.Invoke(parameter);
        }
    }
}
