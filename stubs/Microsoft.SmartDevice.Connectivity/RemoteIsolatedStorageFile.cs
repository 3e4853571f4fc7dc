// Stand-in for the Windows Phone SDK's device connectivity library (no device can be had here):
// the isolated store of one app on the device, played by a local folder.
using System.Collections.Generic;
using System.IO;

namespace Microsoft.SmartDevice.Connectivity
{
    public class RemoteIsolatedStorageFile
    {
        private readonly string localRoot;

        /// <param name="localRoot">The local folder that plays the phone's store.</param>
        public RemoteIsolatedStorageFile(string localRoot)
        {
            this.localRoot = localRoot;
            Directory.CreateDirectory(localRoot);
        }

        /// <summary>
        /// The files and folders in a device folder; an empty path is the store's root.
        /// </summary>
        public List<RemoteFileInfo> GetDirectoryListing(string devicePath)
        {
            var items = new List<RemoteFileInfo>();
            var folder = new DirectoryInfo(ToLocal(devicePath));
            foreach (FileSystemInfo entry in folder.GetFileSystemInfos())
            {
                string name = string.IsNullOrEmpty(devicePath) ? entry.Name : devicePath.TrimEnd('\\') + "\\" + entry.Name;
                items.Add(new RemoteFileInfo(name, entry is DirectoryInfo));
            }
            return items;
        }

        public void ReceiveFile(string devicePath, string localPath)
        {
            File.Copy(ToLocal(devicePath), localPath, true);
        }

        public void SendFile(string localPath, string devicePath)
        {
            File.Copy(localPath, ToLocal(devicePath), true);
        }

        public void CreateDirectory(string devicePath)
        {
            Directory.CreateDirectory(ToLocal(devicePath));
        }

        public void DeleteFile(string devicePath)
        {
            File.Delete(ToLocal(devicePath));
        }

        /// <summary>
        /// Deletes an empty device folder.
        /// </summary>
        public void DeleteDirectory(string devicePath)
        {
            Directory.Delete(ToLocal(devicePath));
        }

        private string ToLocal(string devicePath)
        {
            string relative = (devicePath ?? string.Empty).Trim('\\').Replace('\\', Path.DirectorySeparatorChar);
            return Path.Combine(localRoot, relative);
        }
    }
}
