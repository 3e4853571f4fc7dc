using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Marketplace;
using wWP7;
using Xunit;

namespace Wp7Manager.Tests
{
    public class ZuneBrowseTests : IDisposable
    {
        private const string WeatherCategory = "0ee2323e-3854-40e7-80ce-1b0abc60d507";
        private readonly MarketplaceServer server;
        private readonly string store;

        public ZuneBrowseTests()
        {
            store = "http://127.0.0.1:" + FreePort() + "/v2/sl.svc/";
            string catalogue = Path.Combine(Path.GetDirectoryName(typeof(ZuneBrowseTests).Assembly.Location), "catalogue.xml");
            server = new MarketplaceServer(catalogue, store.Substring(0, store.IndexOf("/v2/") + 1));
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Counts the callbacks posted to it, and runs them on the thread pool.</summary>
        private sealed class CountingContext : SynchronizationContext
        {
            public int Posts;

            public override void Post(SendOrPostCallback d, object state)
            {
                Interlocked.Increment(ref Posts);
                base.Post(d, state);
            }
        }

        /// <summary>Browses from a caller with the given synchronization context and waits for
        /// CompletedAppEntryList; returns its error message.</summary>
        private static string Browse(ZuneParams zuneParams, SynchronizationContext context = null)
        {
            string message = null;
            var done = new ManualResetEvent(false);
            var zuneBrowse = new ZuneBrowse();
            zuneBrowse.CompletedAppEntryList += (sender, errorMessage) => { message = errorMessage; done.Set(); };
            SynchronizationContext caller = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try { zuneBrowse.GetApplications(zuneParams); }
            finally { SynchronizationContext.SetSynchronizationContext(caller); }
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(20)), "CompletedAppEntryList was not raised");
            return message;
        }

        private static string[] Names()
        {
            return ZuneBrowse.appEntryList.Select(a => a.Name).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void SearchTextAndCategoryKeepOnlyMatchingApps()
        {
            string message = Browse(new ZuneParams { Store = store, SearchText = "e", Category = WeatherCategory });

            Assert.Equal(string.Empty, message);
            Assert.Equal(new[] { "Weather Now", "Weather Pro" }, Names());
            AppEntry pro = ZuneBrowse.appEntryList.Single(a => a.Name == "Weather Pro");
            Assert.Equal(new Guid("0b6a2c4e-1f3d-4e5a-9b7c-2d8e6f4a1b02"), pro.AppId);
            Assert.Equal(1.99, pro.Price);
            Assert.Equal("Sky Apps", pro.Publisher);
            Assert.Equal(new[] { "WindowsPhone7", "WindowsPhone8" }, pro.ClientType);
        }

        [Fact]
        public void CostKeepsOnlyItsKind()
        {
            // Pocket Chess has no Price element.
            Browse(new ZuneParams { Store = store, Cost = "Free" });
            Assert.Equal(new[] { "Pocket Chess", "Weather Now" }, Names());

            Browse(new ZuneParams { Store = store, Cost = "Paid" });
            Assert.Equal(new[] { "Recipe Box", "Storm Tracker", "Weather Pro" }, Names());
            // Recipe Box's AppId is braced.
            Assert.Equal(new Guid("0b6a2c4e-1f3d-4e5a-9b7c-2d8e6f4a1b05"), ZuneBrowse.appEntryList.Single(a => a.Name == "Recipe Box").AppId);
        }

        [Fact]
        public void ListIsFilledInPlaceOnTheCallersContext()
        {
            var list = ZuneBrowse.appEntryList;
            var context = new CountingContext();

            Assert.Equal(string.Empty, Browse(new ZuneParams { Store = store, SearchText = "Recipe" }, context));

            Assert.Equal(1, context.Posts);
            Assert.Same(list, ZuneBrowse.appEntryList);
            Assert.Equal(new[] { "Recipe Box" }, Names());
        }

        [Fact]
        public void StoreWhereNothingListensReportsTheError()
        {
            string message = Browse(new ZuneParams { Store = "http://127.0.0.1:" + FreePort() + "/v2/sl.svc/" });

            Assert.False(string.IsNullOrEmpty(message));
        }
    }
}
