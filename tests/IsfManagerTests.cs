using System;
using System.IO;
using System.Linq;
using Microsoft.SmartDevice.Connectivity;
using wWP7;
using Xunit;

namespace Wp7Manager.Tests
{
    public class IsfManagerTests
    {
        [Fact]
        public void ImportListExportAndDelete()
        {
            using (var phone = new TempFolder())
            using (var desktop = new TempFolder())
            {
                var isf = new IsfManager(Guid.NewGuid(), new RemoteIsolatedStorageFile(phone.Path));
                string settings = desktop.File("settings.xml", "<settings/>");
                desktop.File(Path.Combine("docs", "a.txt"), "a");
                desktop.File(Path.Combine("docs", "sub", "b.txt"), "b");

                Assert.True(isf.Import(null, new[] { settings }));
                Assert.True(isf.Import(null, Path.Combine(desktop.Path, "docs")));

                Assert.Equal(new[] { "docs", "settings.xml" }, isf.GetDirectories(string.Empty).Select(f => f.Name).OrderBy(n => n));
                RemoteFileInfo docs = isf.GetDirectories(string.Empty).Single(f => f.Name == "docs");
                Assert.True(docs.IsDirectory());
                Assert.Equal(new[] { "docs\\a.txt", "docs\\sub" }, isf.GetDirectories("docs").Select(f => f.Name).OrderBy(n => n));

                string export = Path.Combine(desktop.Path, "export");
                Directory.CreateDirectory(export);
                isf.Export(export, null, true);
                Assert.Equal("<settings/>", File.ReadAllText(Path.Combine(export, "settings.xml")));
                Assert.Equal("b", File.ReadAllText(Path.Combine(export, "docs", "sub", "b.txt")));

                Assert.True(isf.Delete(docs));
                Assert.Equal(new[] { "settings.xml" }, isf.GetDirectories(string.Empty).Select(f => f.Name));
            }
        }

        [Fact]
        public void DevicePathExtensions()
        {
            var file = new RemoteFileInfo(@"\Applications\Install\0B6A2C4E\Install\Data\level1.dat", false);

            Assert.Equal(".dat", file.GetExtension());
            Assert.Equal(@"0B6A2C4E\Install\Data\level1.dat", file.GetRelativePath());
        }
    }
}
