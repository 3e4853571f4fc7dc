using System;
using System.IO;
using wWP7;
using Xunit;

namespace Wp7Manager.Tests
{
    public class DownloadedApplicationsTests
    {
        [Fact]
        public void AddReplaceSaveReadBackAndRemove()
        {
            using (var folder = new TempFolder())
            {
                var store = new DownloadedApplications(folder.Path);
                var id = Guid.NewGuid();
                string xap = store.GetXapFileName(id, folder.Path);
                File.WriteAllText(xap, "xap");
                var entry = new AppEntry { AppId = id, Name = "First", Version = "1.0", XapFileName = xap };

                store.AddItem(entry, false);
                store.AddItem(new AppEntry { AppId = id, Name = "Second", Version = "2.0", XapFileName = xap }, true);
                store.Save();

                Assert.Single(store.Items);
                var reread = new DownloadedApplications(folder.Path);
                AppEntry stored = reread.GetAppEntry(id);
                Assert.Equal("Second", stored.Name);
                Assert.Equal("2.0", stored.Version);
                Assert.True(stored.Downloaded);
                Assert.True(DownloadedApplications.IsDownloaded(stored));

                reread.RemoveItem(stored);

                Assert.False(File.Exists(xap));
                Assert.Empty(reread.Items);
                Assert.False(DownloadedApplications.IsDownloaded(stored));
                Assert.Empty(new DownloadedApplications(folder.Path).Items);
            }
        }

        [Fact]
        public void UnreadableListIsReportedAndKept()
        {
            using (var folder = new TempFolder())
            {
                string list = folder.File("downloaded.xml", "<ArrayOfAppEntry><AppEntry>");

                Assert.ThrowsAny<Exception>(() => new DownloadedApplications(folder.Path));
                Assert.Equal("<ArrayOfAppEntry><AppEntry>", File.ReadAllText(list));
            }
        }
    }
}
