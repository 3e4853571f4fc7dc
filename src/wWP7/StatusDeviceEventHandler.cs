namespace wWP7
{
    //обработчик события статуса подключения
    public delegate void StatusDeviceEventHandler(object sender, StatusChangeEventArgs ea);
}
