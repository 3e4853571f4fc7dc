// Stand-in for the phone marketplace server, which no longer exists: a small HttpListener server
// on this machine that answers ZuneBrowse's two requests (the app list and one app's details)
// from a catalogue file. Start it with `mono Marketplace.exe <catalogue> <prefix>`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Marketplace
{
    public class MarketplaceServer : IDisposable
    {
        private readonly XDocument catalogue;
        private readonly HttpListener listener = new HttpListener();

        /// <param name="cataloguePath">XML file whose App elements are the marketplace's apps.</param>
        /// <param name="prefix">Address listened on, such as http://127.0.0.1:8080/.</param>
        public MarketplaceServer(string cataloguePath, string prefix)
        {
            catalogue = XDocument.Load(cataloguePath);
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        public void Dispose()
        {
            listener.Close();
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Marketplace.exe <catalogue> <prefix>");
                Environment.Exit(2);
            }
            using (var server = new MarketplaceServer(args[0], args[1]))
            {
                server.Start();
                Console.WriteLine("Marketplace listening on " + args[1]);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return; // closed
            }
            using (HttpListenerResponse response = context.Response)
            {
                XElement answer = context.Request.Url.AbsolutePath.TrimEnd('/').EndsWith("/app")
                    ? GetDetails(context.Request.QueryString["guid"])
                    : GetList(context.Request.QueryString);
                if (answer == null)
                {
                    response.StatusCode = 404;
                    return;
                }
                byte[] body = Encoding.UTF8.GetBytes(answer.ToString());
                response.ContentType = "application/xml; charset=utf-8";
                response.OutputStream.Write(body, 0, body.Length);
            }
        }

        private IEnumerable<XElement> Apps
        {
            get { return catalogue.Descendants("App"); }
        }

        private XElement GetDetails(string guid)
        {
            Guid id;
            if (!Guid.TryParse(guid, out id)) return null;
            return Apps.FirstOrDefault(app => Guid.Parse((string)app.Element("AppId")) == id);
        }

        private XElement GetList(System.Collections.Specialized.NameValueCollection query)
        {
            string text = query["q"] ?? string.Empty;
            string category = query["Category"];
            int chunkSize;
            if (!int.TryParse(query["chunkSize"], out chunkSize)) chunkSize = int.MaxValue;

            IEnumerable<XElement> apps = Apps.Where(app =>
                ((string)app.Element("Name") ?? string.Empty).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            if (!string.IsNullOrEmpty(category))
                apps = apps.Where(app => app.Descendants("LeafCategory")
                    .Any(leaf => string.Equals((string)leaf.Element("Id"), category, StringComparison.OrdinalIgnoreCase)));
            switch (query["OrderBy"])
            {
                case "ReleaseDate":
                    apps = apps.OrderByDescending(app => DateTime.Parse((string)app.Element("ReleaseDate"), CultureInfo.InvariantCulture));
                    break;
                case "Name":
                    apps = apps.OrderBy(app => (string)app.Element("Name"), StringComparer.OrdinalIgnoreCase);
                    break;
                case "Rating":
                    apps = apps.OrderByDescending(app => double.Parse((string)app.Element("Rating"), CultureInfo.InvariantCulture));
                    break;
            }
            return new XElement("feed", apps.Take(chunkSize));
        }
    }
}
