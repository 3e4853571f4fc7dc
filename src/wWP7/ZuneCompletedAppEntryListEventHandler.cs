namespace wWP7
{
    /// <summary>
    /// делегат, вызываемый когда все сведения о всех приложениях загружены с плейлиста или же возникла ошибка
    /// </summary>
    /// <param name="sender">отправитель</param>
    /// <param name="errorMessage">сообщение об ошибке. Если никаких ошибок не было то возвращается string.Empty</param>
    public delegate void ZuneCompletedAppEntryListEventHandler(object sender, string errorMessage);
}
