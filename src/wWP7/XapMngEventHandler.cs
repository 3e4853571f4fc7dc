namespace wWP7
{
    /// <summary>
    /// Обработчик события для операции разного рода с xap файлом
    /// </summary>
    public delegate void XapMngEventHandler(XapMngEventArgs ea);
}
