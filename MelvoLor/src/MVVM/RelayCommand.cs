/*
 * Two ICommand implementations that wrap delegates: the generic one casts each command parameter
 * to T, and the other ignores the parameter. Without a predicate, CanExecute returns true and
 * CanExecuteChanged handlers are never subscribed. With a predicate, handlers go to
 * CommandManager.RequerySuggested, so WPF re-queries CanExecute whenever it decides commands may
 * have changed.
 */
using System;

using System.Windows.Input;

namespace MelvoLor.MVVM
{
    public class RelayCommand<T> : ICommand
    {
        #region Fields

        readonly Action<T> _execute = null;
        readonly Predicate<T> _canExecute = null;

        #endregion // Fields

        #region Constructors

        public RelayCommand(Action<T> execute) : this(execute, null) { }

        /// <summary>
        /// execute is checked here so that Execute never has to test it for null; canExecute may be
        /// null.
        /// </summary>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion // Constructors

        #region ICommand Members

        public event EventHandler CanExecuteChanged
        {
            // add and remove test the same readonly field, so a handler is removed from exactly
            // where it was added.
            add
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // With a value-type T, a null parameter throws NullReferenceException when unboxed,
            // and a parameter of another type throws InvalidCastException.
            return _canExecute == null ? true : _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }

        #endregion ICommand members
    }

    public class RelayCommand : ICommand
    {
        #region Fields

        readonly Action _execute = null;
        readonly Func<bool> _canExecute = null;

        #endregion // Fields

        #region Constructors

        public RelayCommand(Action execute) : this(execute, null) { }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion // Constructors

        #region ICommand Members

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // The parameter is ignored, because the predicate takes no argument.
            return _canExecute == null ? true : _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }

        #endregion // ICommand Members
    }
}
