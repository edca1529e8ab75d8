using System;
using System.Windows.Input;

namespace Brasatra.SharedLib.Dtm
{
    /// <summary>
    /// A command of the user interfaces that runs an action; it can be run while the flag given at
    /// creation is true.
    /// </summary>
    public class CommandHandler : ICommand
    {
        #region Fields

        private readonly Action _action;
        private readonly bool _canExecute;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the command for <paramref name="action"/>.
        /// </summary>
        public CommandHandler(Action action, bool canExecute = true)
        {
            _action = action;
            _canExecute = canExecute;
        }

        #endregion

        #region ICommand

        /// <summary>
        /// Raised when <see cref="CanExecute"/> may answer differently.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// True if the command can run.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        /// <summary>
        /// Runs the action.
        /// </summary>
        public void Execute(object parameter)
        {
            _action();
        }

        #endregion
    }

    /// <summary>
    /// A command of the user interfaces that runs an action with the command parameter; an
    /// optional test tells whether it can run.
    /// </summary>
    public class CommandHandler<T> : ICommand
    {
        #region Fields

        private readonly Action<T> _action;
        private readonly Func<T, bool> _canExecute;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the command for <paramref name="action"/>; without <paramref name="canExecute"/>
        /// it can always run.
        /// </summary>
        public CommandHandler(Action<T> action, Func<T, bool> canExecute = null)
        {
            _action = action;
            _canExecute = canExecute;
        }

        #endregion

        #region ICommand

        /// <summary>
        /// Raised by <see cref="RaiseCanExecuteChanged"/>.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// True if the command can run with <paramref name="parameter"/>.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute((T)parameter);
        }

        /// <summary>
        /// Runs the action with <paramref name="parameter"/>.
        /// </summary>
        public void Execute(object parameter)
        {
            _action((T)parameter);
        }

        /// <summary>
        /// Tells the bound controls to ask <see cref="CanExecute"/> again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
