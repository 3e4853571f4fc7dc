using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using wWP7;
using System.Collections.ObjectModel;
using System.Windows;

namespace wWPFCore
{
	/// <summary>
	/// Function control of the app list view.
	/// </summary>
	public partial class AppList : UserControl
	{
        /// <summary>
        /// Constructor
        /// </summary>
		public AppList()
		{
			this.InitializeComponent();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~AppList()
        {
        }

        /// <summary>
        /// SelectionChanged event ハンドラ
        /// </summary>
        void lstData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
            {
                // The sender is this control, not the inner ListBox, so listeners see the AppList.
                SelectionChanged(this, e);
            }
        }

        /// <summary>
        /// MouseLeftButtonUp event ハンドラ
        /// </summary>
        void lstData_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse-up and key-up both raise SelectionRefreshChanged, so clicking the already
            // selected item still refreshes listeners.
            if (SelectionRefreshChanged != null)
            {
                SelectionRefreshChanged(this, e);
            }
        }
        /// <summary>
        /// KeyUp event ハンドラ
        /// </summary>
        void lstData_KeyUp(object sender, KeyEventArgs e)
        {
            if (SelectionRefreshChanged != null)
            {
                SelectionRefreshChanged(this, e);
            }
        }

        /// <summary>
        /// MouseDown event ハンドラ
        /// </summary>
        void MouseLeftButtonDownHandler(object sender, MouseButtonEventArgs e)
        {
            // Selecting on the preview mouse-down lets a press anywhere in the item select it
            // before child controls handle the click.
            ListBoxItem item = (ListBoxItem)sender;
            item.IsSelected = true;
        }

        /// <summary>
        /// MouseWheel event ハンドラ
        /// </summary>
        void lstData_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The sign of Delta sets the direction: below zero is down, zero or above is up; each
            // notch moves four lines whatever the size.
            if (e.Delta < 0)
            {
                scrollViewer.LineDown();
                scrollViewer.LineDown();
                scrollViewer.LineDown();
                scrollViewer.LineDown();
            }
            else
            {
                scrollViewer.LineUp();
                scrollViewer.LineUp();
                scrollViewer.LineUp();
                scrollViewer.LineUp();
            }
        }

        /// <summary>
        /// Access the application entry.
        /// </summary>
        public AppEntry AppEntry
        {
            get
            {
                if (lstData.SelectedItem != null)
                {
                    // Cast assumes the list is bound to AppEntry items.
                    return (AppEntry)lstData.SelectedItem;
                }
                return null;
            }
        }

        /// <summary>
        /// Get Appentry the designated Guid
        /// </summary>
        public AppEntry GetAppEntry(Guid guid)
        {
            try
            {
                // A Guid with no match, or a list whose items are not AppEntry, gives null instead
                // of throwing.
                foreach (AppEntry entry in rootView.lstData.Items)
                {
                    if (entry.AppId == guid)
                        return entry;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Selection Changed Event
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Selection Refresh Event
        /// </summary>
        public event EventHandler SelectionRefreshChanged;

        /// <summary>
        /// Remove the app entry with the designated Guid from the list.
        /// </summary>
        public void RemoveAppEntry(Guid guid)
        {
            AppEntry entry = this.GetAppEntry(guid);
            if (entry != null)
            {
                // Removal goes through the bound DataContext, which must be an
                // ObservableCollection, so the ListBox updates on its own.
                ObservableCollection<AppEntry> entryCollection = (ObservableCollection<AppEntry>)this.lstData.DataContext;
                entryCollection.Remove(entry);
            }
        }

	}
}
