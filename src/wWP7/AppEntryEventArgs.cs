/*
 * Carries the progress of one application operation: its action, percentage, application Guid and
 * an error text.
 */
using System;

namespace wWP7
{
    public class AppEntryEventArgs : XapMngEventArgs
    {
        #region Constructor
        /// <summary>
        /// Message comes from the base class and starts empty here along with ErrorMessage. action
        /// is set through the field, so no notification is raised.
        /// </summary>
        public AppEntryEventArgs()
        {
            Message = string.Empty;
            ErrorMessage = string.Empty;
            action = enXapMngAction.None;
        }
        #endregion

        #region Members
        private enXapMngAction action;
        private int percentage;
        private Guid guid;
        private string errorMessage;
        #endregion

        #region Properties
        public Guid Guid
        {
            get { return guid; }
            set { guid = value; }
        }
        /// <summary>
        /// The Action and Percentage setters call the base class's OnPropertyChanged; the Guid and
        /// ErrorMessage setters raise nothing.
        /// </summary>
        public enXapMngAction Action
        {
            get { return action; }
            set { action = value; OnPropertyChanged("Action"); }
        }
        public int Percentage
        {
            get { return percentage; }
            set { percentage = value; OnPropertyChanged("Percentage"); }
        }
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }
        #endregion
    }
}
