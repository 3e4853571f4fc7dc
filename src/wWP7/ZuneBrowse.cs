using System.Net;
using System;
using System.Linq;
using System.Xml.Linq;

namespace wWP7
{

    /// <summary>
    /// Class to browse WP7 application database
    /// </summary>
    public class ZuneBrowse
    {

        /// <summary>
        /// Client of the GetDetails calls; each request carries its entry to the completion
        /// handler, and a new client replaces one still busy with an earlier request.
        /// </summary>
        private WebClient webClient;

        /// <summary>
        /// Version of ZuneBrowse
        /// </summary>
        public static string Version = "1.0.7.0 07/09/13";

        /// <summary>
        /// Application entry list
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<AppEntry> appEntryList =
            new System.Collections.ObjectModel.ObservableCollection<AppEntry>();


        /// <summary>
        /// CompletedAppEntryList event
        /// </summary>
        public event ZuneCompletedAppEntryListEventHandler CompletedAppEntryList;
        /// <summary>
        /// CompletedAppEntry event
        /// </summary>
        public event ZuneCompletedAppEntryEventHandler CompletedAppEntry;

        /// <summary>
        /// WP versions
        /// </summary>
        public static string[] wmVersions = { "7.1", "8" };

        /// <summary>
        /// Language codes
        /// </summary>
        public static System.Collections.Generic.List<string> ValidLangCodes= new System.Collections.Generic.List<string>(new string[] 
            {  string.Empty, "en-US", "af-ZA", "sq-AL", "ar-DZ", "ar-BH", "ar-EG", "ar-IQ", "ar-JO", "ar-KW", "ar-LB", "ar-LY", "ar-MA", "ar-OM", "ar-QA", "ar-SA",
    "ar-SY", "ar-TN", "ar-AE", "ar-YE" });

        /// <summary>
        /// Marketplace categories
        /// </summary>
        public static string[] Categories = {  "", //All
        "3DA6BC10-7DD0-44DE-AD3C-315904A2BDBD", //Education
        "F65D549D-4555-4248-9B29-F7C093C9289B", //Entertainment
        "F5B2A937-C42D-4A10-841D-E9E249784647", //Music + Video
        "0ee2323e-3854-40e7-80ce-1b0abc60d507", //Weather
        "3673F4EC-36CE-4D08-862A-654A57567ECD", //Tools + Productivity
        "C6FC461A-525D-4F1C-B695-3E77D223F0EC", //Entertainment
        "67216496-18DE-48B7-BFA4-3F8F6CB467B3", //Food + Dining
        "82F48B7B-34DA-43FC-9E66-A63D2E18B0B4", //Health + Fitness
        "23D9E3A5-27D1-4F3E-82DB-726185B28058", //Health and Wellness
        "ADC0B8F0-D9E8-41DB-A11E-0E1D366AD956", //Lifestyle
        "132E1314-07AA-4D7F-8F27-9B897B7A860C", //Sports
        "4468bb1d-c7f9-4ba0-aefa-f0f04c3b262f", //Sports & Recreation
        "DEC26F19-C830-4555-9390-ABC9DC8BE323", //Travel
        "D0366FE7-E69A-4A30-8976-881DF7905971", //Utilities (obsolete)
        "007b20d1-4637-4fc3-95af-6759dc09489c", //News & Weather 
        "D212A4D6-8162-41EB-B980-AB6AE36F4504", //Games
        "9212B948-E264-4120-8E28-42A3845B667A"  //Social
        };

        /// <summary>
        /// Marketplace stores
        /// </summary>
        public static string[] Store=
            {
                    "https://marketplace.windowsphone.com/v2/sl.svc/", //Windows Phone
        "BC68CEA2-9DF8-4BE7-9A96-B844AC5FE498", //Windows Marketplace
        "9F86CB5F-8C79-4005-8E1F-B00DA96EA5bF", //Zune HD
        "D9365FC9-250B-4175-BD6C-E883445E4000", //Xbox 360
        "9B4C73C3-A35C-4E29-833B-38252ADF8F59", //Windows 7
        "7BAD4961-E639-4AB9-AF9B-864D821BB5CD", //Windows Vista
        "29A1C68C-5691-4075-B2F7-41FF826F3F91", //Windows Mobile Professional
        "06067123-829E-4D21-8199-5A8C67260818"}; //Windows Mobile Standard
        /// <summary>
        /// Marketplace OrderBy parameter
        /// </summary>
        public static string[] OrderBy = { "", //None
        "ReleaseDate", 
    "Relevance First", 
    "Name", 
    "Rating" };

        /// <summary>
        /// Cost filter
        /// </summary>
        public static string[] Cost = { "", //None
        "Free", 
        "Paid" };

        /// <summary>
        /// ZuneBrowse parameters
        /// </summary>
        private ZuneParams zuneParams;

        /// <summary>
        /// ZuneBrowse class constructor
        /// </summary>
        public ZuneBrowse()
        {
            // This client serves detail requests only; list searches create their own client on a
            // worker thread.
            webClient = new WebClient();
            // Every DownloadStringAsync on this client ends here, so the handler treats each
            // result as a single-app detail document.
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
        }

        /// <summary>
        /// Get Applications and poputael AppEntries array
        /// </summary>
        ///<param name="zuneParams">ZuneBrowse parameters</param>
        public void GetApplications(ZuneParams zuneParams)
        {
            // The worker thread reads this argument, not the field, so a later call cannot change
            // the parameters of a search already started.
            this.zuneParams = zuneParams;

            // The synchronous download runs off the caller's thread so the UI stays responsive;
            // the list is then filled and CompletedAppEntryList raised (with the error's message
            // when the download or parse failed) on the caller's synchronization context, the UI
            // thread, or on the download thread when the caller has none.
            System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;
            System.Threading.ThreadStart threadStart = delegate
            {
                System.Text.StringBuilder strParams = new System.Text.StringBuilder();
                // The osv query value is taken from the static Version string, not from
                // zuneParams.
                strParams.Append("?pl=false&osv=" + ZuneBrowse.Version);
                strParams.Append("&cl="+ zuneParams.LangCode);
                strParams.Append("&chunkSize=" + zuneParams.ChunkSize);
                strParams.Append("&rt=" + zuneParams.wmVersion);

                string url = zuneParams.Store + strParams.ToString();

                // Sent even when SearchText is empty, producing "&q=" with no value; the text is
                // URL encoded.
                string search = "&q=" + Uri.EscapeDataString(zuneParams.SearchText ?? string.Empty);
                // Category and OrderBy are left out entirely when null or empty, unlike the search
                // term.
                string category = (zuneParams.Category == "" || zuneParams.Category == null) ? "" :
                    "&Category=" + zuneParams.Category;
                string orderBy = (zuneParams.OrderBy == "" || zuneParams.OrderBy == null) ? "" :
                    "&OrderBy=" + zuneParams.OrderBy;

                string requestUrl = url + search + category + orderBy;
                // A fresh WebClient is used here so this blocking call does not conflict with the
                // shared client's async detail requests.
                string errorMessage = string.Empty;
                string strXMLdoc = null;
                try { strXMLdoc = new WebClient().DownloadString(requestUrl); }
                catch (Exception ex) { errorMessage = ex.Message; }
                System.Threading.SendOrPostCallback completed = delegate
                {
                    // The lock keeps overlapping searches from filling the shared list together.
                    try { lock (appEntryList) { if (strXMLdoc != null) FillAppEntryList(strXMLdoc, zuneParams); } }
                    catch (Exception ex) { errorMessage = ex.Message; }
                    if (CompletedAppEntryList != null) CompletedAppEntryList(this, errorMessage);
                };
                if (context != null) context.Post(completed, null); else completed(null);
            };
            System.Threading.Thread thread = new System.Threading.Thread(threadStart);
            thread.Start();



        }

        /// <summary>
        /// Deserialize XML with applications entries list to list
        /// </summary>
        /// <param name="strXMLdoc">XML content</param>
        /// <param name="zuneParams">ZuneBrowse parameters</param>
        private static void FillAppEntryList(string strXMLdoc, ZuneParams zuneParams)
        {

            // Namespaces are stripped first so the plain local names in the query below can match.
            XDocument xmlDoc = RemoveXmlNamespaces(XDocument.Parse(strXMLdoc));

            // Deferred query: parsing happens during the foreach, so a malformed AppId or date
            // throws there and stops the whole list part way.
            var q = from c in xmlDoc.Descendants("App")
                    select new AppEntry
                    {
                        // Braces are removed before Guid parsing; a missing AppId yields an empty
                        // string, which makes new Guid throw.
                        AppId = new Guid(GetStringVal(c.Element("AppId")).Replace("{", string.Empty).Replace("}", string.Empty)),
                        Name = GetStringVal(c.Element("Name")),
                        SortName = GetStringVal(c.Element("SortName")),
                        Version = GetStringVal(c.Element("Version")),
                        ShortDescription = GetStringVal(c.Element("ShortDescription")),
                        Rating = GetDoubleVal(c.Element("Rating")),
                        RatingCount = Convert.ToInt32(GetDoubleVal(c.Element("RatingCount"))),
                        ReleaseDate = Convert.ToDateTime(GetStringVal(c.Element("ReleaseDate"))).ToUniversalTime(),
                        UpdateDate = Convert.ToDateTime(GetStringVal(c.Element("UpdateDate"))).ToUniversalTime(),
                        Price = GetPrice(c.Element("Price")),
                        ClientType = GetDescendantStrings(c.Element("Price")?.Element("Pricing"), "Element_Type", "Type"),
                        Image = ZuneBrowse.Version + "/" + GetStringVal(c.Element("Image"),"ImageId").Replace("{", string.Empty) + "/image",
                        Publisher = GetStringVal(c.Element("Publisher"),"Name")
                    };

            appEntryList.Clear();

            foreach (AppEntry a in q)
            {
                try
                {
                    // With Cost "Free" only zero-priced apps are kept, with "Paid" only priced
                    // ones; any other Cost value keeps every app.
                    if (zuneParams.Cost == "Free" && a.Price == 0)
                    {
                        appEntryList.Add(a);
                    }
                    else {
                        if (zuneParams.Cost != "Free" && (zuneParams.Cost != "Paid" || a.Price > 0))
                            appEntryList.Add(a);
                    }
                }
                catch (Exception ex2) { throw ex2; }
            }

        }

        #region GetStringValue Methods
        /// <summary>
        /// Remove all namespaces for XNodes
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        private static XDocument RemoveXmlNamespaces(XDocument xmlDocument)
        {
            // Renaming elements while iterating is allowed because only names change, not the
            // tree's structure.
            foreach (XElement xElement in xmlDocument.Root.DescendantsAndSelf())
            {
                if (xElement.Name.Namespace != XNamespace.None)
                {
                    xElement.Name = XNamespace.None.GetName(xElement.Name.LocalName);
                }

                // Namespace declarations are dropped, and namespaced attributes are replaced with
                // unqualified copies that keep the same value.
                if (xElement.Attributes().Where(x => x.IsNamespaceDeclaration || x.Name.Namespace != XNamespace.None).Any())
                    xElement.ReplaceAttributes(

                        from attribute in xElement.Attributes()
                        where
                            !attribute.IsNamespaceDeclaration
                        select
                            !(attribute.Name.Namespace != XNamespace.None) ?
                            attribute :
                            new XAttribute(XNamespace.None.GetName(attribute.Name.LocalName), attribute.Value)

                    );
            }

            return xmlDocument;
        }


        /// <summary>
        /// Get string value from XNode
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static string GetStringVal(XElement element)
        {
            // A missing element is read as an empty string, so callers never see null.
            if (element == null)
                return string.Empty;
            return element.Value.Trim();
        }

        /// <summary>
        /// Get string value (Element) from XNode
        /// </summary>
        /// <param name="element"></param>
        /// <param name="elementName"></param>
        /// <returns></returns>
        private static string GetStringVal(XElement element, string elementName)
        {
            // Returns the trimmed text of the named child, or an empty string when the parent or
            // child is absent.
            try
            {
                if (element != null && element.Element(elementName) != null)
                    return element.Element(elementName).Value.Trim();
                return string.Empty;
            }
            catch
            { return string.Empty; }
        }

        /// <summary>
        /// Get double value from string
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static double GetDoubleVal(XElement element)
        {
            // Parsing uses the invariant culture so "4.5" reads the same under every UI locale;
            // missing or unparseable text gives 0.
            try
            {
                double retValue = 0;
                if (element != null)
                {
                    try
                    {
                        retValue = Double.Parse(element.Value.Trim(), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    { retValue = 0; }
                }

                return retValue;
            }
            catch
            { return 0; }
        }


        /// <summary>
        /// Get double value from XNode Element (get node Element with max RetailPrice)
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        private static double GetPrice(XElement parent)
        {
            try
            {
                double retValue = 0;
                if (parent != null)
                {
                    foreach (var element in parent.Descendants("Pricing"))
                    {
                        try
                        {
                            double value = GetDoubleVal(element.Element("RetailPrice"));
                            if (value > retValue) retValue = value;
                        }
                        catch { }
                    }
                }

                return retValue;
            }
            catch
            { return 0; }
        }

        /// <summary>
        /// Get list of strings from connected Elements of XNode filtered by namespace
        /// </summary>
        /// <param name="element"></param>
        /// <param name="parentName"></param>
        /// <param name="elementName"></param>
        /// <param name="charsToRemove"></param>
        /// <returns></returns>
        private static System.Collections.Generic.List<string> GetStrings(XElement element, string parentName, string elementName, string charsToRemove)
        {
            //Collect all descendats connected to Element by parentName filter and elementName and collect resulting string filtered by charsToRemove
            System.Collections.Generic.List<string> retValue = new System.Collections.Generic.List<string>();

            try
            {
                if (element != null)
                {
                    var elements = element.Descendants(parentName);
                    foreach (XElement el in elements)
                    {
                        String retVal = GetStringVal(el.Element(elementName));
                        if (!string.IsNullOrEmpty(retVal))
                            retValue.Add(charsToRemove.Length == 0 ? retVal : retVal.Replace(charsToRemove, string.Empty));
                    }
                }

                return retValue;
            }
            catch (Exception ex)
            {
                return retValue;
            }

        }

        /// <summary>
        /// Get list of strings from connected Elements of XNode filtered by namespace
        /// </summary>
        /// <param name="element"></param>
        /// <param name="parentName"></param>
        /// <param name="elementName"></param>
        /// <returns></returns>
        private static System.Collections.Generic.List<string> GetDescendantStrings(XElement element, string parentName, string elementName)
        {

            System.Collections.Generic.List<string> retValue = new System.Collections.Generic.List<string>();

            try
            {
                // A null element throws here, and the catch returns an empty list.
                element = element.Element(parentName);
                if (element != null)
                {
                    var elements = element.Descendants(elementName);
                    foreach (var r in elements)
                    {
                        string retVal = r.Value;
                        if (!string.IsNullOrEmpty(retVal))
                            retValue.Add(retVal);
                    }
                }

                return retValue;
            }
            catch (Exception ex)
            {
                return retValue;
            }

        }
        #endregion

        #region Methods for GetApp
        /// <summary>
        /// Get single App from url
        /// </summary>
        /// <param name="appEntry">Application entry</param>
        /// <param name="zuneParams">ZuneBrowse parameters</param>
        /// <returns>Request parameters</returns>
        public string GetDetails(AppEntry appEntry, ZuneParams zuneParams)
        {
            this.zuneParams = zuneParams;

            System.Text.StringBuilder strParams = new System.Text.StringBuilder();
            strParams.Append("app/?cl=" + zuneParams.LangCode + "&osv=");
            strParams.Append(ZuneBrowse.Version);
            strParams.Append("&pl=" + "false" + "&guid=");
            strParams.Append(appEntry.AppId);
            strParams.Append("&rt=" + zuneParams.wmVersion);


            GetDetails(appEntry, strParams.ToString());
            return strParams.ToString();


        }

        /// <summary>
        /// Get single App from url
        /// </summary>
        /// <param name="appEntry">Application entry</param>
        /// <param name="url"></param>
        public void GetDetails(AppEntry appEntry,string url)
        {
            // The request is started on the dispatcher thread, so the completion also arrives
            // through this dispatcher.
            dorriVan.DispatcherHelper.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            // Relative URL is resolved against the Store from the most recent
                            // GetApplications or GetDetails call.
                            url = zuneParams.Store + url;
                            if (webClient.IsBusy)
                            {
                                webClient = new WebClient();
                                webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
                            }
                            webClient.DownloadStringAsync(new Uri(url), appEntry);
                        }
                        catch (Exception ex)
                        {
                            // A request that cannot start is reported like a failed one.
                            appEntry.EventArgs.ErrorMessage = ex.Message;
                            if (CompletedAppEntry != null) CompletedAppEntry(this, appEntry);
                        };
                    }));
        }


        /// <summary>
        /// Issued when the download completes
        /// </summary>
        private void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            dorriVan.DispatcherHelper.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Marshalled to the dispatcher because the handler updates bound AppEntry
                // properties.
                GetDetail_Completed(this, e);
            }));
        }

        /// <summary>
        /// Issued from GetDetail
        /// </summary>
        private void GetDetail_Completed(object sender, DownloadStringCompletedEventArgs e)
        {
            // The entry this request was started for.
            AppEntry appEntry = (AppEntry)e.UserState;

            try
            {
                if (e.Error == null)
                {
                    XDocument xmlDoc = RemoveXmlNamespaces(XDocument.Parse(e.Result));

                    // Expects App as the root element; any other root makes c null, and the
                    // exception is recorded as the entry's error message.
                    XElement c = xmlDoc.Element("App");
                    appEntry.Name = GetStringVal(c.Element("Name"));
                    appEntry.SortName = GetStringVal(c.Element("SortName"));
                    // Version, download URL, sizes and client lists come from the Elements child,
                    // not from App directly.
                    appEntry.Version = GetStringVal(c.Element("Elements").Element("Version"));
                    appEntry.Rating = GetDoubleVal(c.Element("Rating"));
                    appEntry.RatingCount = Convert.ToInt32(GetDoubleVal(c.Element("RatingCount")));
                    appEntry.ReleaseDate = Convert.ToDateTime(GetStringVal(c.Element("ReleaseDate"))).ToUniversalTime();
                    appEntry.UpdateDate = Convert.ToDateTime(GetStringVal(c.Element("UpdateDate"))).ToUniversalTime();
                    appEntry.Price = GetPrice(c.Element("Price"));
                    appEntry.Image = ZuneBrowse.Version + "/" + GetStringVal(c.Element("Image"), "ImageId").Replace("{", string.Empty) + "/image";
                    appEntry.Content = GetStringVal(c.Element("DescriptionPlain"));
                    appEntry.Publisher = GetStringVal(c.Element("Publisher"));

                    appEntry.Author = GetStringVal(c.Element("Author"));
                    appEntry.URL = GetStringVal(c.Element("Elements").Element("DownloadUrl"));
                    // A missing size gives an empty string, which Convert.ToInt32 rejects, so the
                    // catch records it as an error.
                    appEntry.PackageSize = Convert.ToInt32(GetStringVal(c.Element("Elements").Element("PackageSize")));
                    appEntry.InstallSize = Convert.ToInt32(GetStringVal(c.Element("Elements").Element("InstallSize")));

                    appEntry.Categories = GetStrings(c.Element("Categories"), "LeafCategory", "Name", string.Empty);
                    appEntry.ScreenShots = GetStrings(c.Element("Media"), "Image", "ImageId", "{");
                    appEntry.ClientType = GetDescendantStrings(c.Element("Elements"), "Element_Type", "Type");
                    appEntry.SupportedLanguages = GetDescendantStrings(c.Element("Elements"), "Element_Languages", "Language");

                    // When the download URL matches XapFileName, a 300x400 image path replaces the
                    // default one.
                    if (appEntry.URL == appEntry.XapFileName) //if Zune or web XAP - display marketplace image for them
                        appEntry.Image = ZuneBrowse.Version + "/" + GetStringVal(c.Element("Image"), "ImageId").Replace("{", string.Empty) + "/300x400/image";

                }
                else
                {
                    // Errors are reported only when the URL is empty or differs from XapFileName;
                    // NotFound errors are never shown.
                    if (appEntry.URL == string.Empty || appEntry.XapFileName != appEntry.URL) //if Zune or web XAP - do not display errors
                    {
                        // A name is ensured so the entry still displays something after a failed
                        // lookup.
                        if (appEntry.Name == null || appEntry.Name == string.Empty)
                            appEntry.Name = appEntry.AppId.ToString();
                        if (e.Error.Message.IndexOf("The remote server returned an error: NotFound.") == -1)
                        {
                            appEntry.EventArgs.ErrorMessage = e.Error.Message;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                appEntry.EventArgs.ErrorMessage = ex.Message;
            }
            finally {
                // Raised after both success and failure, always on a later dispatcher pass.
                if (CompletedAppEntry != null)
                {
                    dorriVan.DispatcherHelper.Dispatcher.BeginInvoke((Action)(() => CompletedAppEntry_CallBack(appEntry)));
                }
            }

        }

        /// <summary>
        /// Reports the entry whose request completed.
        /// </summary>
        private void CompletedAppEntry_CallBack(AppEntry appEntry)
        {
            CompletedAppEntry(this, appEntry);
        }
        #endregion
    }
}
