using System.IO;
using System.IO.Compression;
using wWP7;
using Xunit;

namespace Wp7Manager.Tests
{
    public class XapManagementTests
    {
        [Fact]
        public void IconIsReadThroughTheManifestsIconPath()
        {
            using (var folder = new TempFolder())
            {
                string xap = Path.Combine(folder.Path, "app.xap");
                byte[] icon = { 137, 80, 78, 71, 1, 2, 3 };
                using (ZipArchive zip = ZipFile.Open(xap, ZipArchiveMode.Create))
                {
                    using (var writer = new StreamWriter(zip.CreateEntry("WMAppManifest.xml").Open()))
                        writer.Write("<Deployment xmlns=\"http://schemas.microsoft.com/windowsphone/2009/deployment\"><App Title=\"A\">" +
                                     "<IconPath IsRelative=\"true\" IsResource=\"false\">Assets\\AppIcon.png</IconPath></App></Deployment>");
                    using (Stream entry = zip.CreateEntry("Assets/AppIcon.png").Open())
                        entry.Write(icon, 0, icon.Length);
                }

                using (var read = (MemoryStream)XapManagement.GetXapIconStream(xap))
                    Assert.Equal(icon, read.ToArray());
                Assert.Null(XapManagement.GetXapIconStream(folder.File("notes.txt", "not a xap")));
            }
        }
    }
}
