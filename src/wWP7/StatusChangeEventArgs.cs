using System;

namespace wWP7
{
    public class StatusChangeEventArgs : EventArgs
    {
        #region Constructor
        public StatusChangeEventArgs(enDeviceStatus status)
        {
            this.status = status;
        }
        #endregion

        #region Members
        private enDeviceStatus status;
        #endregion

        #region Properties
        public enDeviceStatus Status
        {
            get { return status; }
        }
        #endregion
    }
}
