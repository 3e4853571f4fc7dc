/*
 * Extensions on remote device file entries that give the extension and the path below the
 * application install folder.
 */
using System;
using System.IO;
using Microsoft.SmartDevice.Connectivity;

namespace wWP7
{
    public static class CoreConExtensions
    {
        #region Members
        private static int installFolderLen = (Constants.ApplicationInstallFolder).Length;
        #endregion

        #region Methods
        public static string GetExtension(this RemoteFileInfo fileInfo)
        {
            return Path.GetExtension(fileInfo.Name);
        }
        public static string GetRelativePath(this RemoteFileInfo fileInfo)
        {
            string installPath = fileInfo.Name;
            // If the folder text is absent, IndexOf gives -1, and the result starts one character
            // before the install folder length.
            return installPath.Substring(installPath.IndexOf(Constants.ApplicationInstallFolder) + installFolderLen);
        }
        #endregion
    }
}
