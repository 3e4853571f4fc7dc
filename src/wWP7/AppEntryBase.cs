/*
 * Holds the catalogue data of one phone application as plain properties, with two static text
 * helpers: one pulls an attribute value out of manifest text, the other formats a size. AppId,
 * Image and URL are virtual so a subclass can add notifications. The constructor leaves all four
 * lists, URL and Image non-null.
 */
using System;
using System.Collections.Generic;

namespace wWP7
{
    public class AppEntryBase
    {
        #region Constructor
        /// <summary>
        /// URL and Image are set through their virtual setters, so a subclass's overrides already
        /// run here, before the subclass constructor body.
        /// </summary>
        public AppEntryBase()
        {
            Categories = new List<string>();
            ScreenShots = new List<string>();
            ClientType = new List<string>();
            SupportedLanguages = new List<string>();
            URL = string.Empty;
            Image = string.Empty;
        }
        #endregion

        #region Members
        private Guid appId;
        private string name;
        private string version;
        private string sortName;
        private string shortDescription;
        private DateTime releaseDate;
        private DateTime updateDate;
        private double rating;
        private double price;
        private string image;
        private int ratingCount;
        private string content;
        private string author;
        private string url;
        private int packageSize;
        private int installSize;
        private List<string> categories;
        private List<string> screenShots;
        private List<string> clientType;
        private List<string> supportedLanguages;
        private string backgroundImage;
        private string publisher;
        #endregion

        #region Properties
        public virtual Guid AppId
        {
            get { return appId; }
            set { appId = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        public string SortName
        {
            get { return sortName; }
            set { sortName = value; }
        }
        public string ShortDescription
        {
            get { return shortDescription; }
            set { shortDescription = value; }
        }
        public DateTime ReleaseDate
        {
            get { return releaseDate; }
            set { releaseDate = value; }
        }
        public DateTime UpdateDate
        {
            get { return updateDate; }
            set { updateDate = value; }
        }
        public double Rating
        {
            get { return rating; }
            set { rating = value; }
        }
        public double Price
        {
            get { return price; }
            set { price = value; }
        }
        public virtual string Image
        {
            get { return image; }
            set { image = value; }
        }
        public int RatingCount
        {
            get { return ratingCount; }
            set { ratingCount = value; }
        }
        public string Content
        {
            get { return content; }
            set { content = value; }
        }
        public string Author
        {
            get { return author; }
            set { author = value; }
        }
        public virtual string URL
        {
            get { return url; }
            set { url = value; }
        }
        public int PackageSize
        {
            get { return packageSize; }
            set { packageSize = value; }
        }
        public int InstallSize
        {
            get { return installSize; }
            set { installSize = value; }
        }
        public List<string> Categories
        {
            get { return categories; }
            set { categories = value; }
        }
        public List<string> ScreenShots
        {
            get { return screenShots; }
            set { screenShots = value; }
        }
        public List<string> ClientType
        {
            get { return clientType; }
            set { clientType = value; }
        }
        public List<string> SupportedLanguages
        {
            get { return supportedLanguages; }
            set { supportedLanguages = value; }
        }
        public string BackgroundImage
        {
            get { return backgroundImage; }
            set { backgroundImage = value; }
        }
        public string Publisher
        {
            get { return publisher; }
            set { publisher = value; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Finds the first case-sensitive occurrence of a space, attr, '=' and a quote, and returns
        /// the text up to the next quote. Example: in "&lt;App Title="Foo"&gt;" with attr Title,
        /// the match starts at 4 and position is 5. The value then starts at 5 + 5 + 2 = 12, and
        /// the next quote is 3 further on, giving "Foo". A match with no closing quote makes
        /// Substring throw.
        /// </summary>
        public static string GetAttribute(string WMAppManifest, string attr)
        {
            string result = string.Empty;
            int position = WMAppManifest.IndexOf(" " + attr + "=\"") + 1;
            // IndexOf returns -1 when the text is absent, and the +1 turns that into 0, so an
            // empty result comes back.
            if (position == 0) return result;
            result = WMAppManifest.Substring(position + attr.Length + 2, WMAppManifest.Substring(position + attr.Length + 2).IndexOf("\""));
            return result;
        }
        /// <summary>
        /// Treats size as kilobytes: under 1024 it is shown as whole KB, from 1024 as whole MB, and
        /// above 1023 MB as GB with two decimals. Example: 2048 gives "2  MB". Zero and negative
        /// sizes stay in KB.
        /// </summary>
        public static string GetSizeAsString(int size)
        {
            double number = size;
            string unit = " KB";
            if (size >= 1024)
            {
                unit = " MB";
                number = size / 1024.0;
            }
            // Compares the MB value, so only sizes above 1023 × 1024 = 1,047,552 KB reach GB;
            // 1,048,000 KB is 1023.44 MB and prints as 1.00 GB.
            if (number > 1023)
            {
                number = number / 1024;
                unit = " GB";
                return number.ToString("f2") + " " + unit;
            }
            return number.ToString("f0") + " " + unit;
        }
        #endregion
    }
}
