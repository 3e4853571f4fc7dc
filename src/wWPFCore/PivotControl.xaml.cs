/*
 * Hosts a tab list and a content frame, where each tab item is an XML element whose Feature child
 * carries a Page attribute. A tab can be chosen through SelectedTab, a menu button or a list item
 * click. The page name is then resolved to a type in the entry assembly, which is created once,
 * cached in ScanPages and shown by navigating the frame to it. After each navigation, the frame is
 * driven through visual states chosen by comparing the previous and current tab index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;

namespace wWPFCore {
	/// <summary>
	/// Interaction logic for PivotControl.xaml
	/// </summary>
	public partial class PivotControl : UserControl {
		/// <summary>
		/// Index of the tab shown before the latest navigation; -1 means nothing has been shown
		/// yet, so any first tab counts as a move forward.
		/// </summary>
		int _oldTabIndex = -1;
		List<object> ScanPages = new List<object>();

		#region DependencyProperty
		public static readonly DependencyProperty SelectedTabProperty =
				DependencyProperty.Register("SelectedTab", typeof(int), typeof(PivotControl));

		public static readonly DependencyProperty ItemsSourceProperty =
				DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(PivotControl));

		
		#endregion

		#region Property(exp. ItemSource)
		/// <summary>
		/// Property的設定
		/// </summary>
		public int SelectedTab {
			// Reads the live selection of tabList rather than SelectedTabProperty, so the getter
			// never returns the dependency property's own value.
			get {
				return this.tabList.SelectedIndex;
			}
			set {
				// Any failure is swallowed, such as a selected item that is not an XmlElement or
				// lacks a Feature/Page entry; the index stays set but the frame is unchanged.
				try {
					this.SetValue(SelectedTabProperty, value);
					if (this.tabList != null) {
						// 設定選項與頁面
						tabList.SelectedIndex = value;

						// 顯示偵視頁面
						System.Xml.XmlElement item = tabList.SelectedItem as System.Xml.XmlElement;
						string page = item["Feature"].Attributes["Page"].Value;
						NavigateToPage(page);
					}

				} catch {
				}
			}
		}

		/// <summary>
		/// 導覽至指定頁面
		/// </summary>
		/// <param name="fileName"></param>
		private void NavigateToPage(string fileName) {
			object newPage = null;

			// Create the ScanPage class here.
			// Check if the page has been created.
			var assemblyName = System.Reflection.Assembly.GetEntryAssembly().GetName().Name;
			var pageName = Path.GetFileNameWithoutExtension(fileName);
			// The type name is the entry assembly name plus ".ucNull" plus the file name without
			// extension; for assembly App and page Views/Scan.xaml that is App.ucNullScan. A
			// cached instance is reused, so a page keeps its state between visits.
			newPage = ScanPages.Find(obj => obj.GetType().FullName == assemblyName + ".ucNull" + pageName);

			if (newPage == null) {
				Type type = System.Reflection.Assembly.GetEntryAssembly().GetType(assemblyName + ".ucNull" + pageName);

				// When no such type exists, nothing is created and the frame stays on its current
				// page.
				if (type != null) {
					newPage = Activator.CreateInstance(type);
					ScanPages.Add(newPage);
				}
			}

			if (newPage != null) {
				// Use Frame to navigate to the required page.
				this.contentFrame.Navigate(newPage);
			}
		}

		/// <summary>
		/// 涵蓋 Navigate，可指定動畫
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ucPage_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e) {
			SlideFrameAnimation((FrameworkElement)sender, _oldTabIndex, this.tabList.SelectedIndex, true);
			_oldTabIndex = this.tabList.SelectedIndex;
		}

		void ucPage_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e) {
		}

		/// <summary>
		/// 提供框架移動時的動畫
		/// </summary>
		/// <param name="frame"></param>
		/// <param name="oldIndex"></param>
		/// <param name="newIndex"></param>
		/// <param name="slideRight"></param>
		void SlideFrameAnimation(FrameworkElement frame, int oldIndex, int newIndex, bool slideRight) {
			// Two states are set in turn: moving from index 0 to 2 gives SlideUp then ClearUp,
			// moving back from 2 to 0 gives ClearUp then SlideUp, and equal indexes give ClearUp
			// twice.
			string stateName = oldIndex < newIndex ? "SlideUp" : "ClearUp";
			System.Windows.VisualStateManager.GoToState(frame, stateName, true);

			stateName = oldIndex > newIndex ? "SlideUp" : "ClearUp";
			System.Windows.VisualStateManager.GoToState(frame, stateName, true);
		}

		/// <summary>
		/// 提供內部使用的 GoBack
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BackButton_Click(object sender, RoutedEventArgs e) {
			if (this.contentFrame.NavigationService.CanGoBack) {
				this.contentFrame.NavigationService.GoBack();
			}
		}

		#endregion
		#region ctor

		/// <summary>
		/// 控制項所需之初始化
		/// </summary>
		public PivotControl() {
			// 所有透過 InitializeComponent 初始化的必要動作，置於此處
			InitializeComponent();

			// 當切換時需要執行的動作
			this.contentFrame.NavigationService.Navigating += new System.Windows.Navigation.NavigatingCancelEventHandler(ucPage_Navigating);
			this.contentFrame.NavigationService.Navigated += new System.Windows.Navigation.NavigatedEventHandler(ucPage_Navigated);

		}



		#endregion

		private void BtMenu_Click(object sender, RoutedEventArgs e) {
			Button bt = (Button)sender;
			int index = Convert.ToInt32(((System.Xml.XmlElement)bt.DataContext).Attributes["index"].Value);
			// Setting SelectedTab already navigates using the item's XML; the button's Tag
			// attribute then names the page for a second navigation, which reuses the cached
			// instance when both name the same page.
			SelectedTab = index;
			NavigateToPage((bt.Tag as System.Xml.XmlAttribute).Value);
		}

		public IEnumerable ItemsSource {
			get {
				return (IEnumerable)GetValue(ItemsSourceProperty);
			}
			set {
				SetValue(ItemsSourceProperty, value);
			}
		}

		public object SelectedPage {
			get {
				// The page shown in the frame; ScanPages holds the pages in the order they were first visited.
				return this.contentFrame.Content;
			}
		}

		private void ListViewItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			System.Windows.Controls.ListViewItem item = (System.Windows.Controls.ListViewItem)sender;
			System.Xml.XmlElement x = (System.Xml.XmlElement)item.DataContext;
			int index = Convert.ToInt32(x.Attributes["index"].Value);
			SelectedTab = index;
			NavigateToPage(x["Feature"].Attributes["Page"].Value);
		}
	}
}
