namespace wWP7
{
    /// <summary>
    /// Действия с xap файлом
    /// </summary>
    public enum enXapMngAction
    {
        /// <summary>
        /// None is zero, so an unset field reads as None.
        /// </summary>
        None,
        Connecting,
        Installing,
        Downloading,
        LoadingDetail,
        LoadingItems,
        UnInstalling,
        Removing,
        Patching
    }
}
