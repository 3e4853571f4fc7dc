/*
 * Keeps the list of downloaded applications as an observable collection and saves it as
 * downloaded.xml in a folder. Setting Folder reloads the list from that folder's file at once.
 * Load instead clears it and refills it from a worker thread through the application dispatcher.
 * AddItem changes only memory, so callers must call Save to persist it; RemoveItem also deletes
 * the entry's xap file and saves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Threading;
using dorriVan;

namespace wWP7
{
    public class DownloadedApplications
    {
        #region Constructor
        /// <summary>
        /// A non-empty destFolder is created if missing. An empty one selects a Downloaded folder
        /// beside the executable, which is not created. Either way, assigning Folder loads the
        /// list.
        /// </summary>
        public DownloadedApplications(string destFolder)
        {
            try
            {
                if (destFolder != string.Empty)
                {
                    if (!Directory.Exists(destFolder)) Directory.CreateDirectory(destFolder);
                    Folder = destFolder;
                }
                else 
                {
                    Folder = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),"Downloaded");
                }
            }
            catch { throw; }
        }
        ~DownloadedApplications()
        {
        }
        #endregion

        #region Members
        private ObservableCollection<AppEntry> items; 
        private string folder;
        private string fileName = "downloaded.xml";
        #endregion

        #region Properties

        public string FileName
        {
            get { return Path.Combine(Folder, fileName); }
        }

        public ObservableCollection<AppEntry> Items
        {
            get
            {
                return items;
            }
        }

        public string Folder { get { return folder; } 
            set
            {
                // Reloading only on change means reassigning the same folder keeps unsaved edits.
                // A new folder replaces the collection object, so references taken earlier from
                // Items still point to the old one.
                if (folder != value)
                {
                    folder = value;
                    items = DeserializeFromXML(FileName);

                }
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Builds localStorePath joined with the guid in its default hyphenated form plus ".xap";
        /// no instance state is used.
        /// </summary>
        public string GetXapFileName(Guid guid, string localStorePath)
        {
            return Path.Combine(localStorePath, guid + ".xap");
        }
        public void Load()
        {
            try
            {
                // Clearing happens at once on the caller's thread, and the list stays empty until
                // the queued additions run. An exception in the worker thread doesn't reach this
                // caller.
                items.Clear();
                Thread thrd = new Thread(new ThreadStart(LoadItems));
                thrd.Start();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public void Save()
        {
            SerializeToXML(items, FileName);
        }
        /// <summary>
        /// Matches by AppId. A known entry is updated in place only when replace is true: nine
        /// fields are copied and Downloaded is set. When replace is false, nothing changes. An
        /// unknown entry is appended as the same object, not a copy.
        /// </summary>
        public void AddItem(AppEntry appEntry, bool replace)
        {
            try
            {
                if (appEntry == null) return;

                #region find if already installed
                AppEntry installed = GetAppEntry(appEntry.AppId);

                if (installed != null)
                {
                    if (replace)
                    {
                        AppEntry app = Items[Items.IndexOf(installed)];
                        app.Name = appEntry.Name;
                        app.Content = appEntry.Content;
                        app.Version = appEntry.Version;
                        app.Author = appEntry.Author;
                        app.Publisher = appEntry.Publisher;
                        app.Image = appEntry.Image;
                        app.PackageSize = appEntry.PackageSize;
                        app.XapFileName = appEntry.XapFileName;
                        app.Downloaded = true;
                        app.URL = appEntry.URL;
                    }
                }
                #endregion
                else
                {
                    Items.Add(appEntry);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// The entry must be in the list by AppId; otherwise the lookup gives null and reading its
        /// XapFileName throws. The stored entry's file is deleted, while Downloaded and XapFileName
        /// are cleared on the passed object, which may be a different instance with the same AppId.
        /// </summary>
        public void RemoveItem(AppEntry appEntry)
        {
            AppEntry aeToRemove = GetAppEntry(appEntry.AppId);
            if (File.Exists(aeToRemove.XapFileName))
                File.Delete(aeToRemove.XapFileName);

            appEntry.Downloaded = false;
            appEntry.XapFileName = string.Empty;

            Items.Remove(aeToRemove);
            Save();
        }
        public AppEntry GetAppEntry(Guid guid)
        {
            return GetAppEntry(guid, Items);
        }
        #endregion

        #region Static methods
        /// <summary>
        /// A linear scan returns the first match, or null; with duplicate AppIds, later entries are
        /// never returned.
        /// </summary>
        public static AppEntry GetAppEntry(Guid guid, ObservableCollection<AppEntry> items)
        {
            foreach (AppEntry installedApp in items)
            {
                if (installedApp.AppId == guid) return installedApp;
            }
            return null;
        }
        /// <summary>
        /// Judges by the xap file on disk, and falls back to the stored flag only if that check
        /// throws.
        /// </summary>
        public static bool IsDownloaded(AppEntry appEntry)
        {
            try
            {
                return File.Exists(appEntry.XapFileName);
            }
            catch
            {
                return appEntry.Downloaded;
            }
        }
        /// <summary>
        /// StreamWriter overwrites any existing file, so each save replaces the whole list.
        /// </summary>
        public static void SerializeToXML(ObservableCollection<AppEntry> appEntryList, string dstFileName)
        {
            var writer = new XmlSerializer(typeof(ObservableCollection<AppEntry>));
            using (TextWriter file = new StreamWriter(dstFileName))
            {
                writer.Serialize(file, appEntryList);
                file.Close();
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// A missing file gives an empty collection rather than an error.
        /// </summary>
        private static ObservableCollection<AppEntry> DeserializeFromXML(string srcFileName)
        {
            try
            {
                var itemList = new ObservableCollection<AppEntry>();
                if (File.Exists(srcFileName))
                {
                    var reader = new XmlSerializer(typeof(ObservableCollection<AppEntry>));
                    using (TextReader file = new StreamReader(srcFileName))
                    {
                        itemList = (ObservableCollection<AppEntry>)reader.Deserialize(file);
                        file.Close();
                    }
                }
                return itemList;
            }
            catch (Exception)
            {
                // An unreadable list is reported, so that no Save overwrites the entries it holds.
                throw;
            }
        }
        private void LoadItems()
        {

            try
            {
                var appEntryList = DeserializeFromXML(FileName);

                // The file is read here, off the UI thread, while the additions to items run on
                // the dispatcher thread that owns the bound collection.
                DispatcherHelper.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (AppEntry appEntry in appEntryList) items.Add(appEntry);
                }
                ), null);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
