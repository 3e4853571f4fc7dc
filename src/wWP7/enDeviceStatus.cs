/*
 * Lists the connection states a device status can take, starting with None.
 */
namespace wWP7
{
    #region Статус подключения устройства
    //статус подключения 
    public enum enDeviceStatus
    {
        None,
        NotDevice,
        Disconnected,
        Connected
    }
    #endregion
}
