using System;
using System.Collections.Generic;
using wWP7;
using Xunit;

namespace Wp7Manager.Tests
{
    public class AppEntryTests
    {
        [Fact]
        public void Line1AndLine2DescribeTheEntry()
        {
            var release = new DateTime(2012, 3, 1);
            var update = new DateTime(2012, 6, 10);
            var entry = new AppEntry
            {
                Version = "1.2", Price = 0.99, PackageSize = 512, InstallSize = 2048, Rating = 4.5, RatingCount = 10,
                ReleaseDate = release, UpdateDate = update,
                ClientType = new List<string> { "WindowsPhone7", "WindowsPhone8" }
            };

            Assert.Equal("1.2 Price: " + 0.99 + " Size: 512  KB/2  MB Rating: 4/5 (10)", entry.Line1);
            Assert.Equal(release.ToShortDateString() + "/" + update.ToShortDateString() + " (7 - 8)", entry.Line2);
        }

        [Fact]
        public void SizeIsShownInKbMbOrGb()
        {
            Assert.Equal("900  KB", AppEntryBase.GetSizeAsString(900));
            Assert.Equal("1  MB", AppEntryBase.GetSizeAsString(1024));
            Assert.Equal("3  MB", AppEntryBase.GetSizeAsString(3 * 1024));
            Assert.Equal(1.5.ToString("f2") + "  GB", AppEntryBase.GetSizeAsString(3 * 512 * 1024));
        }

        [Fact]
        public void GetAttributeReadsTheManifestAttribute()
        {
            const string manifest = "<App xmlns=\"\" ProductID=\"{4b1c}\" Title=\"Pocket Chess\" Version=\"3.1.0.0\">";

            Assert.Equal("Pocket Chess", AppEntryBase.GetAttribute(manifest, "Title"));
            Assert.Equal("3.1.0.0", AppEntryBase.GetAttribute(manifest, "Version"));
        }
    }
}
