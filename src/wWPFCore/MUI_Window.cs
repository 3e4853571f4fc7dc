/*
 * Defines a window base class whose look comes from a style keyed to its own type, and whose
 * title-bar actions are routed commands. The static constructor first creates the StatusBarText
 * property and six commands. It then binds each command to a static handler for the whole class,
 * so every instance reacts when one of them is raised from its template or content. The handlers
 * move, minimize, maximize, restore or toggle the sender window, and the close command shuts down
 * the entire application.
 */
#region 相依性引入

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

#endregion

namespace wWPFCore {
	public class MUI_Window : Window {
		#region StatusBarText

		/// <summary>
		/// Backed by StatusBarTextProperty, which is registered without metadata, so its default is
		/// null until the instance constructor sets it to an empty string.
		/// </summary>
		public string StatusBarText {
			get {
				return (string)GetValue(StatusBarTextProperty);
			}
			set {
				SetValue(StatusBarTextProperty, value);
			}
		}

		public static DependencyProperty StatusBarTextProperty;

		#endregion

		#region command
		public static RoutedCommand DragCommand;
		public static RoutedCommand MinimizeCommand;
		public static RoutedCommand MaximizeCommand;
		public static RoutedCommand RestoreCommand;
		public static RoutedCommand CloseCommand;
		public static RoutedCommand TitleDbClickCommand;
		#endregion

		#region Ctor

		public MUI_Window() {
			StatusBarText = string.Empty;
		}

		/// <summary>
		/// Order matters here: the command fields must be assigned before RegisterCommandBindings
		/// runs, because each CommandBinding captures the field value at that moment.
		/// </summary>
		static MUI_Window() {
			//屬性設定
			StatusBarTextProperty = DependencyProperty.Register("StatusBarText", typeof(string), typeof(MUI_Window));

			//命令設定
			DragCommand = new RoutedCommand("DragCommand", typeof(MUI_Window));
			MinimizeCommand = new RoutedCommand("MinimizeCommand", typeof(MUI_Window));
			MaximizeCommand = new RoutedCommand("MaximizeCommand", typeof(MUI_Window));
			RestoreCommand = new RoutedCommand("RestoreCommand", typeof(MUI_Window));
			CloseCommand = new RoutedCommand("CloseCommand", typeof(MUI_Window));
			TitleDbClickCommand = new RoutedCommand("TitleDbClickCommand", typeof(MUI_Window));

			//繼承設定
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MUI_Window),
			 new FrameworkPropertyMetadata(typeof(MUI_Window)));

			//事件掛鉤
			RegisterCommandBindings();
		}

		#endregion ctor

		#region 命令執行前
		private static void RegisterCommandBindings() {
			CommandManager.RegisterClassCommandBinding(typeof(MUI_Window),
				new CommandBinding(DragCommand, Execute_DragCommand));

			CommandManager.RegisterClassCommandBinding(typeof(MUI_Window),
				new CommandBinding(MinimizeCommand, Execute_MinimizeCommand));

			CommandManager.RegisterClassCommandBinding(typeof(MUI_Window),
				new CommandBinding(MaximizeCommand, Execute_MaximizeCommand));

			CommandManager.RegisterClassCommandBinding(typeof(MUI_Window),
				new CommandBinding(RestoreCommand, Execute_RestoreCommand));

			CommandManager.RegisterClassCommandBinding(typeof(MUI_Window),
				new CommandBinding(CloseCommand, Execute_CloseCommand));

			CommandManager.RegisterClassCommandBinding(typeof(MUI_Window),
				new CommandBinding(TitleDbClickCommand, Execute_TitleDbClickCommand));
		}

		/// <summary>
		/// DragMove is only valid while the left mouse button is down, so the check keeps a command
		/// raised by other input from throwing.
		/// </summary>
		private static void Execute_DragCommand(
			object sender, ExecutedRoutedEventArgs e) {
			// 只左鍵時做移動
			var window = sender as MUI_Window;
			if (window != null && Mouse.LeftButton == MouseButtonState.Pressed) {
				window.DragMove();
			}
		}

		private static void Execute_MinimizeCommand(
			object sender, ExecutedRoutedEventArgs e) {
			var window = sender as MUI_Window;
			if (window != null) {
				window.WindowState = System.Windows.WindowState.Minimized;
			}
		}

		private static void Execute_MaximizeCommand(
			object sender, ExecutedRoutedEventArgs e) {
			var window = sender as MUI_Window;
			if (window != null) {
				window.WindowState = System.Windows.WindowState.Maximized;
			}
		}

		private static void Execute_RestoreCommand(
			object sender, ExecutedRoutedEventArgs e) {
			var window = sender as MUI_Window;
			if (window != null) {
				window.WindowState = System.Windows.WindowState.Normal;
			}
		}

		/// <summary>
		/// Ends the whole application through Application.Shutdown, not only the sending window.
		/// </summary>
		private static void Execute_CloseCommand(
			object sender, ExecutedRoutedEventArgs e) {

			Application.Current.Shutdown();
		}

		/// <summary>
		/// Toggles the state: a maximized window is restored to Normal, and any other state,
		/// minimized included, becomes Maximized.
		/// </summary>
		private static void Execute_TitleDbClickCommand(
			object sender, ExecutedRoutedEventArgs e) {
			var window = sender as MUI_Window;
			if (window.WindowState == WindowState.Maximized) {
				Execute_RestoreCommand(sender, e);
			} else {
				Execute_MaximizeCommand(sender, e);
			}
		}

		#endregion
	}
}
