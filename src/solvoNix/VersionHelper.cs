/*
 * Checks an XML version list for a newer build of the running program and installs it. It
 * downloads the new executable, writes a batch file that copies it over the running one and starts
 * it, runs that batch file and shuts the application down. On an instance, CheckForNewVersion must
 * come first, because it stores the download link in _url, which DownloadNewVersion reads. The
 * static CheckForUpdate runs both steps on a worker thread and shows messages through the
 * dispatcher it is given.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using dorriVan;
using System.Linq;
using System.Windows.Threading;

namespace solvoNix
{
    public class VersionHelper
    {
        #region Members
        const string versionlist = @"http://updates.example/applications/appnameVersions.xml";
        /// <summary>
        /// Version list (a URL or a file) that every new VersionHelper reads.
        /// </summary>
        public static string VersionList = versionlist;
        /// <summary>
        /// Run starts the batch file by bare name, so it finds this file only while the working
        /// directory stays unchanged.
        /// </summary>
        string _updaterPath = Path.Combine(Environment.CurrentDirectory, "appname_Update.bat");
        string _url = string.Empty;
        /// <summary>
        /// Read from VersionList when the instance is created, so changing VersionList affects only
        /// later instances.
        /// </summary>
        string _listFile = VersionList;
        #endregion
        #region CheckForNewVersion
        public VersionHelper() { }
        public bool CheckForNewVersion()
        {
            var appName = Assembly.GetEntryAssembly().GetName().Name;
            return CheckForNewVersion(appName);
        }
        public bool CheckForNewVersion(string appName)
        {
            _url = GetNewVersion(appName);
            return _url.Length > 0;
        }
        #endregion
        #region DownloadNewVersion
        public void DownloadNewVersion()
        {
            var appName = Assembly.GetEntryAssembly().GetName().Name;
            DownloadNewVersion(appName);
        }
        public void DownloadNewVersion(string appName)
        {
            string destFileName = Path.Combine(Environment.CurrentDirectory, appName + "_Update.exe");
            Download(_url, destFileName);
            UpdateBat(Path.GetFileName(destFileName));
            Run();
            // Shutdown is queued on the application dispatcher so it runs on the UI thread, since
            // CheckForUpdate calls this method from a worker thread.
            DispatcherHelper.Dispatcher.BeginInvoke(new Action(ShutdownApp), null);
        }
        #endregion

        private string GetNewVersion(string appName)
        {

            Version assemblyVersion = Assembly.GetEntryAssembly().GetName().Version;

            XDocument doc;
            using (XmlTextReader reader = new XmlTextReader(_listFile))
            {
                reader.DtdProcessing = DtdProcessing.Prohibit;
                doc = XDocument.Load(reader);
                var apps = doc.Descendants("Application");

                // The query is lazy and runs again on each enumeration; an Application lacking one
                // of the four child elements makes it throw.
                var list = from node in apps
                           select new
                           {
                               Name = node.Element("Name").Value,
                               Version = node.Element("Version").Value,
                               DownloadLink = node.Element("DownloadLink").Value,
                               Date = Convert.ToDateTime(node.Element("Guid").Value)
                           };

                // Falls back to the first entry, which the Name test below still rejects if
                // nothing matched; an empty list gives null.
                var item = list.FirstOrDefault();
                foreach (var element in list)
                {
                    if (element.Name == appName)
                    {
                        item = element;
                        break;
                    }
                }

                if (item != null && item.Name == appName && new Version(item.Version).CompareTo(assemblyVersion) > 0)
                {
                    return item.DownloadLink;
                }
            }
            return String.Empty;
        }

        private void Download(string url, string destFileName)
        {
            if (File.Exists(destFileName)) File.Delete(destFileName);
            using (var client = new WebClient())
            {
                client.DownloadFile(url, destFileName);
            }
        }

        /// <summary>
        /// Both commands use bare file names: copy the download over the entry assembly's file,
        /// then start it.
        /// </summary>
        private void UpdateBat(string destFileName)
        {
            if (File.Exists(_updaterPath)) File.Delete(_updaterPath);
            using (TextWriter file = new StreamWriter(_updaterPath))
            {
                file.WriteLine("copy \"" + destFileName + "\" \"" + Path.GetFileName(Assembly.GetEntryAssembly().Location) + "\"");
                file.WriteLine("start " + Path.GetFileName(Assembly.GetEntryAssembly().Location));
            }
        }

        private void Run()
        {
            Process p = new Process();
            p.StartInfo = new ProcessStartInfo("appname_Update.bat", "");
            p.StartInfo.CreateNoWindow = true;
            p.Start();
        }

        #region ShutdownApp
        private void ShutdownApp()
        {
            Application.Current.Shutdown();
        }
        #endregion
        #region CheckForUpdate
        /// <summary>
        /// Does nothing when check is false. Errors on the worker thread are shown through disp;
        /// the outer catch covers only creating and starting the thread. withDlg adds a message
        /// when no newer version exists.
        /// </summary>
        public static void CheckForUpdate(System.Windows.Threading.Dispatcher disp, bool check, bool withDlg)
        {
            try
            {
                if (check)
                {
                    Thread checkVersion = new Thread(delegate()
                    {
                        try
                        {
                            var versionHelper = new VersionHelper();
                            if (versionHelper.CheckForNewVersion())
                            {
                                versionHelper.DownloadNewVersion();
                            }
                            else
                            {
                                if (withDlg) disp.BeginInvoke(new Action(delegate()
                                {
                                    MessageBox.Show("No update(s) available for your device");
                                }));
                            }
                        }
                        catch (Exception ex) { disp.BeginInvoke(new Action(delegate() { MessageBox.Show(ex.Message); })); }
                    });
                    checkVersion.Start();

                }
                else
                {
                    return;
                }

            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }

        }
        #endregion
    }
}
