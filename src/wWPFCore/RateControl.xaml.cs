/*
 * Draws a rating bar whose width is Value's share of the range from Minimum to Maximum, set once
 * when the control is loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace wWPFCore {
	/// <summary>
	/// RateControl.xaml 的互動邏輯
	/// </summary>
	public partial class RateControl : UserControl {

		#region DependencyProperty
		public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RateControl));
		#endregion

		#region events
		private void UserControl_Loaded(object sender, RoutedEventArgs e) {
			// Width is ActualWidth times Percentage over 100; a 300-wide control at 25 percent
			// gets a 75-wide bar.
			progressBar.Width = Convert.ToInt32(this.ActualWidth / 100 * Percentage);
			progressBar.InvalidateVisual();

		}
		#endregion

		#region constructor
		public RateControl() {
			this.InitializeComponent();
			this.Loaded += new RoutedEventHandler(UserControl_Loaded);
		}
		#endregion

		#region property
		public double Minimum {
			get { return _Min; }
			set { _Min = value; }
		}

		public double Maximum {
			get { return _Max; }
			set { _Max = value; }
		}

		public double Percentage {
			get {
				try {
					if (Maximum == Minimum)
						return 100;
					// For Minimum 0, Maximum 200 and Value 50 this gives 100 / 200 * 50 = 25.
					return 100 / (Maximum - Minimum) * (Value - Minimum);
				} catch {
					// 可能 Maximum = 0 or Minimum = Maximum
					return 100;
				}
			}
		}

		public double Value {
			get {
				return (double)GetValue(ValueProperty);
			}
			set {
				SetValue(ValueProperty, value);
			}
		}
		#endregion

		double _Min;
		double _Max;

	}
}
