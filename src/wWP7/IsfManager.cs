using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.SmartDevice.Connectivity;

namespace wWP7
{
    /// <summary>
    /// Isolated storage of one installed app on the device
    /// </summary>
    public class IsfManager
    {
        #region Constructor
        public IsfManager(Guid guid, RemoteIsolatedStorageFile store)
        {
            this.guid = guid;
            this.store = store;
        }
        #endregion

        #region Members
        private Guid guid;
        private RemoteIsolatedStorageFile store;
        #endregion

        #region Properties
        public Guid Guid
        {
            get { return guid; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Files and folders in a device folder; string.Empty is the store's root.
        /// </summary>
        public List<RemoteFileInfo> GetDirectories(string folder)
        {
            return store.GetDirectoryListing(folder);
        }

        /// <summary>
        /// Copies a file, or a folder with all it holds, into localFolder; a null item is the whole store.
        /// </summary>
        public void Export(string localFolder, RemoteFileInfo item, bool recursive)
        {
            if (item == null)
            {
                foreach (RemoteFileInfo child in GetDirectories(string.Empty))
                    Export(localFolder, child, recursive);
                return;
            }
            string localPath = Path.Combine(localFolder, GetName(item.Name));
            if (!item.IsDirectory())
            {
                store.ReceiveFile(item.Name, localPath);
                return;
            }
            Directory.CreateDirectory(localPath);
            foreach (RemoteFileInfo child in GetDirectories(item.Name))
            {
                if (recursive || !child.IsDirectory())
                    Export(localPath, child, recursive);
            }
        }

        /// <summary>
        /// Copies local files into a device folder; a null folder is the root.
        /// </summary>
        public bool Import(RemoteFileInfo folder, string[] localFiles)
        {
            string devicePath = folder == null ? string.Empty : folder.Name;
            foreach (string localFile in localFiles)
                store.SendFile(localFile, Combine(devicePath, Path.GetFileName(localFile)));
            return true;
        }

        /// <summary>
        /// Copies a local folder with all it holds into a device folder; a null folder is the root.
        /// </summary>
        public bool Import(RemoteFileInfo folder, string localFolder)
        {
            string devicePath = Combine(folder == null ? string.Empty : folder.Name, Path.GetFileName(localFolder.TrimEnd(Path.DirectorySeparatorChar)));
            ImportFolder(devicePath, localFolder);
            return true;
        }

        /// <summary>
        /// Deletes a file, or a folder with all it holds.
        /// </summary>
        public bool Delete(RemoteFileInfo item)
        {
            if (item == null) return false;
            if (item.IsDirectory())
            {
                foreach (RemoteFileInfo child in GetDirectories(item.Name))
                    Delete(child);
                store.DeleteDirectory(item.Name);
            }
            else
            {
                store.DeleteFile(item.Name);
            }
            return true;
        }

        /// <summary>
        /// Copies the file to a temporary folder and opens it with the shell.
        /// </summary>
        public void OpenRemoteFile(RemoteFileInfo item)
        {
            if (item == null || item.IsDirectory()) return;
            string tempFolder = Path.Combine(Path.GetTempPath(), guid.ToString());
            Directory.CreateDirectory(tempFolder);
            string localPath = Path.Combine(tempFolder, GetName(item.Name));
            store.ReceiveFile(item.Name, localPath);
            Process.Start(new ProcessStartInfo(localPath) { UseShellExecute = true });
        }
        #endregion

        #region Private methods
        private void ImportFolder(string devicePath, string localFolder)
        {
            store.CreateDirectory(devicePath);
            foreach (string localFile in Directory.GetFiles(localFolder))
                store.SendFile(localFile, Combine(devicePath, Path.GetFileName(localFile)));
            foreach (string subFolder in Directory.GetDirectories(localFolder))
                ImportFolder(Combine(devicePath, Path.GetFileName(subFolder)), subFolder);
        }

        private static string Combine(string devicePath, string name)
        {
            return devicePath == string.Empty ? name : devicePath.TrimEnd('\\') + "\\" + name;
        }

        private static string GetName(string devicePath)
        {
            return devicePath.Substring(devicePath.LastIndexOf('\\') + 1);
        }
        #endregion
    }
}
