/*
 * Declares the callback signature used to pass application entry event arguments.
 */
namespace wWP7
{
    public delegate void AppEntryEventHandler(AppEntryEventArgs ea);
}
