using System.Reflection;
using solvoNix;
using Xunit;

namespace Wp7Manager.Tests
{
    public class VersionHelperTests
    {
        private static bool Check(TempFolder folder, string version, string appName = "Manager", bool empty = false)
        {
            string list = folder.File("versions.xml", empty ? "<Applications/>" :
                "<Applications>" +
                "<Application><Name>Other</Name><Version>999.0.0.0</Version><DownloadLink>http://127.0.0.1/other.exe</DownloadLink><Guid>2013-07-09</Guid></Application>" +
                "<Application><Name>Manager</Name><Version>" + version + "</Version><DownloadLink>http://127.0.0.1/manager.exe</DownloadLink><Guid>2013-07-09</Guid></Application>" +
                "</Applications>");
            string saved = VersionHelper.VersionList;
            VersionHelper.VersionList = list;
            try { return new VersionHelper().CheckForNewVersion(appName); }
            finally { VersionHelper.VersionList = saved; }
        }

        [Fact]
        public void NewerVersionInTheListIsFound()
        {
            string running = Assembly.GetEntryAssembly().GetName().Version.ToString();
            using (var folder = new TempFolder())
            {
                Assert.True(Check(folder, "999.0.0.0"));
                Assert.False(Check(folder, running));
                // Versions compare by number (the test host runs 15.0.0.0), not as text.
                Assert.True(Check(folder, "100.0.0.0"));
                Assert.False(Check(folder, "9.0.0.0"));
            }
        }

        [Fact]
        public void AppMissingFromTheListHasNoUpdate()
        {
            using (var folder = new TempFolder())
            {
                Assert.False(Check(folder, "999.0.0.0", "Missing"));
                Assert.False(Check(folder, "999.0.0.0", "Manager", true));
            }
        }
    }
}
