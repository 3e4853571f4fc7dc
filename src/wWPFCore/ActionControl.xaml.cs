/*
 * Turns the download and install button clicks into bubbling routed events and keeps the progress
 * bar and button tooltips in step with the AppEntry bound as DataContext. When the DataContext
 * changes, the PropertyChanged subscription moves from the old entry to the new one, so only the
 * current entry's changes update the control.
 */
using System.Windows;
using System.Windows.Controls;
using wWP7;
using System.ComponentModel;
namespace wWPFCore
{
    public partial class ActionControl : UserControl
    {
        /// <summary>
        /// Bubble routing lets an ancestor element handle the clicks of every ActionControl it
        /// contains with one handler.
        /// </summary>
        public static readonly RoutedEvent DownloadClickEvent = EventManager.RegisterRoutedEvent("DownloadClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ActionControl));

        public static readonly RoutedEvent InstallClickEvent = EventManager.RegisterRoutedEvent("InstallClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ActionControl));



        public event RoutedEventHandler DownloadClick
        {
            add { AddHandler(DownloadClickEvent, value); }
            remove { RemoveHandler(DownloadClickEvent, value); }
        }
        public event RoutedEventHandler InstallClick
        {
            add { AddHandler(InstallClickEvent, value); }
            remove { RemoveHandler(InstallClickEvent, value); }
        }

        public ActionControl()
        {
            InitializeComponent();
            // Subscribes each time a new AppEntry arrives and unsubscribes from the previous one.
            DataContextChanged += new DependencyPropertyChangedEventHandler(ActionControl_DataContextChanged);
        }

        void ActionControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooking the old entry stops it from updating this control after rebinding and
            // removes the control from that entry's handler list.
            AppEntry previous = e.OldValue as AppEntry;
            if (previous != null)
                previous.PropertyChanged -= new PropertyChangedEventHandler(ActionControl_PropertyChanged);
            AppEntry entry = this.DataContext as AppEntry;
            if (entry != null)
                entry.PropertyChanged += new PropertyChangedEventHandler(ActionControl_PropertyChanged);
        }

        void ActionControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The progress bar shows only while an action is running.
            if (e.PropertyName == "EventArgs") //Action status change
            {
                // The sender is an AppEntry here, because only entries taken from the DataContext
                // are subscribed.
                ProgressBar.Visibility = (sender as AppEntry).EventArgs.Action == enXapMngAction.None ? Visibility.Collapsed : Visibility.Visible;
            }
            if (e.PropertyName == "Installed") //Action status change
            {
                InstallButton.ToolTip = (sender as AppEntry).Installed ? "Launch Application" : "Install Application";
            }
            if (e.PropertyName == "Downloaded") //Action status change
            {
                DownloadButton.ToolTip = (sender as AppEntry).Downloaded ? "Save Package (*.xap) to Desktop" : "Download Application";
            }
        }
        

        private void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            // The event is raised from this control, so handlers get it as the source and can read
            // the entry from its DataContext.
            RaiseEvent(new RoutedEventArgs(DownloadClickEvent));
        }

        private void InstallButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(InstallClickEvent));
        }
    }
}
