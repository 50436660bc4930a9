using System;
using System.Windows.Input;

namespace SmartcardImporter.Helpers
{
    /// <summary>
    /// Delegate Command class for XAML.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        #region Variables
        
        /// <summary>
        /// Either delegate may be null. A null predicate means the command is always executable; a
        /// null action is not checked here.
        /// </summary>
        private Predicate<object> canExecute;
        private Action<object> execute;

        #endregion

        #region Constructors.
        /// <summary>
        /// Initializes a new instance of the DelegateCommand class.
        /// </summary>
        /// <param name="_canexecute">Predicate to run to determine if we would like to execute</param>
        /// <param name="_execute">action to execute</param>
        public DelegateCommand(Predicate<object> _canexecute, Action<object> _execute)
            : this()
        {
            this.canExecute = _canexecute;
            this.execute = _execute;
        }

        /// <summary>
        /// Initializes a new instance of the DelegateCommand class without a predicate or action.
        /// </summary>
        public DelegateCommand()
        {
        }
        #endregion


        #region ICommand members.

        /// <summary>
        /// Check the predicate.
        /// </summary>
        /// <param name="parameter">Object to check during execution.</param>
        /// <returns>True if exection can continue. False if it cannot.</returns>
        public bool CanExecute(object parameter)
        {
            // Without a predicate this counts as true, so the command is always enabled.
            return this.canExecute == null || this.canExecute(parameter);
        }

        /// <summary>
        /// Event to Listen to.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers are discarded, so this command never raises CanExecuteChanged.
            add { }
            remove { }
        }

        /// <summary>
        /// Take action to execute.
        /// </summary>
        /// <param name="parameter">Object to Execute.</param>
        public void Execute(object parameter)
        {
            // Requires an action. After the parameterless constructor, this throws
            // NullReferenceException.
            this.execute(parameter);
        }
        #endregion
    }
}
