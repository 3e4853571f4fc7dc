using System;
using System.Threading;
using wWP7;

namespace Example
{
    /// <summary>
    /// Browses the marketplace at a Store URL for a search text and prints what it finds.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Example.exe <store-url> <search-text>");
                return 2;
            }

            string error = null;
            var done = new ManualResetEvent(false);
            var zuneBrowse = new ZuneBrowse();
            zuneBrowse.CompletedAppEntryList += (sender, errorMessage) => { error = errorMessage; done.Set(); };
            zuneBrowse.GetApplications(new ZuneParams { Store = args[0], SearchText = args[1] });
            done.WaitOne();

            if (error != string.Empty)
            {
                Console.Error.WriteLine("Error: " + error);
                return 1;
            }
            foreach (AppEntry app in ZuneBrowse.appEntryList)
            {
                Console.WriteLine(app.Name);
                Console.WriteLine("  " + app.Line1);
                Console.WriteLine("  " + app.Line2);
            }
            return 0;
        }
    }
}
