/*
 * Adds change notification to an app record so bindings can follow it, and adds two display lines
 * built from the base fields plus download and install flags. Setting Downloaded also renews both
 * lines, and Refresh renews them on demand. RefreshFromWeb hands the entry to a ZuneBrowse, and
 * its completion raises an AppUrlExist notification.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;

namespace wWP7
{
    public class AppEntry : AppEntryBase,INotifyPropertyChanged
    {
        #region Constructor
        public AppEntry()
        {
            // eventArgs starts with Action None, so EventArgs can be read at once.
            downloaded = false;
            installed = false;
            xapFileName = string.Empty;
            BackgroundImage = string.Empty;
            eventArgs = new AppEntryEventArgs() { Action = enXapMngAction.None };
        }
        #endregion

        #region Members
        private bool installed;
        private bool downloaded;
        private AppEntryEventArgs eventArgs;
        private string xapFileName;
        #endregion

        #region Properties
        public override Guid AppId
        {
            get { return base.AppId; } 
            set { base.AppId = value; }
        }
        public bool Installed 
        { 
            get { return installed; }
            set { installed = value; OnPropertyChanged("Installed"); }
        }
        public bool Downloaded 
        { 
            get { return downloaded; }
            set { downloaded = value; OnPropertyChanged("Downloaded"); }
        }
        public override string Image
        {
            get { return base.Image; }
            set { base.Image = value; OnPropertyChanged("Image"); }
        }
        public override string URL
        {
            get { return base.URL; }
            set { base.URL = value; OnPropertyChanged("URL"); }
        }

        /// <summary>
        /// Computed, so XmlIgnore keeps it out of the saved list. Example: Version "1.0", Price 0,
        /// PackageSize 2048, InstallSize 512, Rating 4.6 and RatingCount 12 give "1.0 Size: 2
        /// MB/512  KB Rating: 4/5 (12)". The rating is truncated, not rounded.
        /// </summary>
        [XmlIgnore]
        public string Line1
        {
            get
            {
                string line1 = Version ;
                if (Price > 0) line1 += " Price: " + Price;
                if (PackageSize > 0) line1 += " Size: " + GetSizeAsString(PackageSize);
                if (InstallSize > 0) line1 += @"/" + GetSizeAsString(InstallSize);
                if (RatingCount > 0) line1 += " Rating: " + (int)Rating + @"/5 (" + RatingCount + ")";
                return line1;
            }
        }
        /// <summary>
        /// Strips "WindowsPhone" from each client type and joins the rest with " - ", so
        /// ["WindowsPhone71", "WindowsPhone8"] gives " (71 - 8)". Dates left at DateTime.MinValue
        /// are skipped, so an update date alone yields "/date".
        /// </summary>
        [XmlIgnore]
        public string Line2
        {
            get
            {
                string clientType = string.Empty;
                for (int i = 0; i < ClientType.Count; i++)
                {
                    string client = ClientType[i];
                    clientType += client.Replace("WindowsPhone", string.Empty);
                    if (i < ClientType.Count - 1) 
                        clientType +=" - ";
                }
                if (clientType != string.Empty)
                    clientType = @" (" + clientType + ")";
                string line2 = ReleaseDate > DateTime.MinValue ? ReleaseDate.ToShortDateString() : string.Empty;
                if (UpdateDate > DateTime.MinValue) line2 += @"/" + UpdateDate.ToShortDateString();
                return line2 + clientType;
            }
        }
        /// <summary>
        /// The base field setters raise nothing, so after changing them this tells bindings to read
        /// the computed lines and Visibility again.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged("Line1");
            OnPropertyChanged("Line2");
            OnPropertyChanged("Visibility");
        }

        /// <summary>
        /// The getter is true when a URL is set or the app is downloaded or installed. The setter
        /// ignores its value and only raises a notification, so any assignment prompts bindings to
        /// re-read.
        /// </summary>
        [XmlIgnore]
        public bool AppUrlExist
        {
            get
            {
                return (URL != string.Empty || downloaded || installed);
            }
            set
            {
                OnPropertyChanged("AppUrlExist");
            }
        }

        [XmlIgnore]
        public AppEntryEventArgs EventArgs
        {
            // Each read stamps the current AppId into the shared args object, keeping it in step
            // with AppId.
            get { eventArgs.Guid = AppId; return eventArgs; }
            set { eventArgs = value; OnPropertyChanged("EventArgs"); }
        }

        public string XapFileName
        {
            get { return xapFileName; }
            set { xapFileName = value; }
        }
        #endregion

        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the handler keeps a concurrent unsubscribe from nulling it between the check
            // and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
                if (name == "Downloaded")
                {
                    handler(this, new PropertyChangedEventArgs("Line1"));
                    handler(this, new PropertyChangedEventArgs("Line2"));
                }
            }
        }
        #endregion

        /// <summary>
        /// Each call creates its own ZuneBrowse and subscription.
        /// </summary>
        public void RefreshFromWeb(ZuneParams zuneParams)
        {
            var zuneBrowse = new ZuneBrowse();
            zuneBrowse.CompletedAppEntry += zuneBrowse_CompletedAppEntry;
            zuneBrowse.GetDetails(this, zuneParams);
        }

        void zuneBrowse_CompletedAppEntry(object sender, AppEntry appEntry)
        {
            AppUrlExist = true;
        }
    }
}
