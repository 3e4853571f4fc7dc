namespace wWP7
{
    /// <summary>
    /// делегат, вызываемый в когда все сведения о приложении найдены или же возникла ошибка
    /// если возникла ошибка то appEntry вернется равным null
    /// </summary>
    /// <param name="sender">отправитель</param>
    /// <param name="appEntry">сведения о приложении</param>
    public delegate void ZuneCompletedAppEntryEventHandler(object sender, AppEntry appEntry);
}
