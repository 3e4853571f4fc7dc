using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace wWP7
{
    public static class XapManagement
    {
        #region Public methods
        /// <summary>
        /// The icon named by the IconPath of the package's WMAppManifest.xml; null when path is not
        /// a readable .xap or the package has no icon.
        /// </summary>
        public static Stream GetXapIconStream(string path)
        {
            try
            {
                using (ZipArchive xap = ZipFile.OpenRead(path))
                {
                    ZipArchiveEntry manifest = GetEntry(xap, "WMAppManifest.xml");
                    if (manifest == null) return null;

                    XElement iconPath;
                    using (Stream manifestStream = manifest.Open())
                        iconPath = XDocument.Load(manifestStream).Descendants().FirstOrDefault(e => e.Name.LocalName == "IconPath");
                    if (iconPath == null || iconPath.Value.Trim() == string.Empty) return null;

                    ZipArchiveEntry icon = GetEntry(xap, iconPath.Value.Trim());
                    if (icon == null) return null;

                    var iconStream = new MemoryStream();
                    using (Stream entryStream = icon.Open())
                        entryStream.CopyTo(iconStream);
                    iconStream.Position = 0;
                    return iconStream;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region Private methods
        private static ZipArchiveEntry GetEntry(ZipArchive xap, string name)
        {
            name = name.Replace('\\', '/').TrimStart('/');
            return xap.Entries.FirstOrDefault(e => string.Equals(e.FullName, name, StringComparison.OrdinalIgnoreCase));
        }
        #endregion
    }
}
