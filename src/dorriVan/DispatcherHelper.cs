/*
 * Exposes the running WPF application's dispatcher so worker threads can queue work onto its UI
 * thread.
 */
using System.Windows;
using System.Windows.Threading;

namespace dorriVan
{
    public static class DispatcherHelper
    {
        public static Dispatcher Dispatcher
        {
            get
            {
                return Application.Current.Dispatcher;
            }
        }
    }
}
