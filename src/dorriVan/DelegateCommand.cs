/*
 * Wraps two delegates as a WPF ICommand. Execute forwards to the action. CanExecute asks the
 * predicate and raises CanExecuteChanged itself whenever the answer differs from the last one it
 * returned.
 */
using System;
using System.Windows.Input;
using System.Windows;


namespace dorriVan
{
    public class DelegateCommand : ICommand
    {
        Func<object, bool> canExecute;
        Action<object> executeAction;
        /// <summary>
        /// Last answer given by CanExecute; it starts false, so a first true answer already raises
        /// CanExecuteChanged.
        /// </summary>
        bool canExecuteCache;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecute)
        {
            this.executeAction = executeAction;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            bool canExecuteNow = canExecute(parameter);
            if (canExecuteCache != canExecuteNow) {
                canExecuteCache = canExecuteNow;

                if (CanExecuteChanged != null)
                    CanExecuteChanged(this, new EventArgs());
            }
            return canExecuteCache;
        }

        public void Execute(object parameter)
        {
            executeAction(parameter);
        }
    }
}
