namespace wWP7
{
    public static class Constants
    {
        /// <summary>
        /// Device folder under which apps are installed.
        /// </summary>
        public const string ApplicationInstallFolder = @"\Applications\Install\";
    }
}
