namespace wWP7
{
    /// <summary>
    /// ZuneBrowse parameters
    /// </summary>
    public class ZuneParams
    {
        /// <summary>
        /// ZuneBrowse parameters
        /// </summary>
        public ZuneParams()
        {
            // Defaults give an unfiltered, English, version "8" search of 50 results against the
            // phone store.
            SearchText = string.Empty;
            LangCode = "en-US";

            Category = string.Empty;
            OrderBy = string.Empty;
            Cost = string.Empty;
            // Sent as the chunkSize query value in the list request.
            ChunkSize = 50;
            wmVersion = "8";
            Store = "https://marketplace.windowsphone.com/v2/sl.svc/";
        }

        private string _wmVersion;
        /// <summary>
        /// WP versions
        /// </summary>
        public string wmVersion
        {
            get { return _wmVersion; }
            set { _wmVersion = value; }
        }

        private string _SearchText;
        /// <summary>
        /// Search text
        /// </summary>
        public string SearchText
        {
            get { return _SearchText; }
            set { _SearchText = value; }
        }

        private string _LangCode;
        /// <summary>
        /// Language code
        /// </summary>
        public string LangCode
        {
            get { return _LangCode; }
            set { _LangCode = value; }
        }

        private string _Category;
        /// <summary>
        /// Category filter
        /// </summary>
        public string Category
        {
            get { return _Category; }
            set { _Category = value; }
        }

        private string _OrderBy;
        public string OrderBy
        {
            get { return _OrderBy; }
            set { _OrderBy = value; }
        }

        private string _Cost;
        /// <summary>
        /// "Free" keeps only free apps and "Paid" only priced ones; any other value returns both
        /// free and paid apps.
        /// </summary>
        public string Cost
        {
            get { return _Cost; }
            set { _Cost = value; }
        }

        private int _ChunkSize;
        /// <summary>
        /// Chunk size for IncrementalDataLoad()
        /// </summary>
        public int ChunkSize
        {
            get { return _ChunkSize; }
            set { _ChunkSize = value; }
        }

        private string _Store;
        /// <summary>
        /// Store for ZuneBrowse
        /// </summary>
        public string Store
        {
            get { return _Store; }
            set { _Store = value; }
        }


    }
}
