/*
 * Shows a status text with a progress indicator, or an error message in their place. Setting
 * ErrorText switches between the two through its property-changed callback. Clicking the error
 * shows it in a message box, clears it and hides the whole control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace wWPFCore
{
    public partial class TextProgressBar : UserControl
    {
        public TextProgressBar()
        {
            this.InitializeComponent();
        }

        #region DependecyProperties
        /// <summary>
        /// Plain dependency property with no change callback; whatever the XAML binds to it just
        /// displays it.
        /// </summary>
        public static DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TextProgressBar));

        /// <summary>
        /// The default is the empty string, so the error block starts hidden and the progress parts
        /// start visible.
        /// </summary>
        public static DependencyProperty ErrorTextProperty =
           DependencyProperty.Register("ErrorText", typeof(string), typeof(TextProgressBar), new UIPropertyMetadata(string.Empty, TextChanged));

        /// <summary>
        /// Integer percentage with the int default of zero; no range is enforced here.
        /// </summary>
        public static DependencyProperty PercentageProperty =
           DependencyProperty.Register("Percentage", typeof(int), typeof(TextProgressBar));
        #endregion public static DependencyProperty TextProperty

        #region DependecyProperties access
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string ErrorText
        {
            get { return (string)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }

        /// <summary>
        /// A non-empty error hides the status text and the bar and shows the error. An empty error
        /// reverses this. Null counts as empty.
        /// </summary>
        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TextProgressBar).ErrorTextBlock.Visibility =
                (System.Convert.ToString(e.NewValue) == string.Empty ? Visibility.Collapsed : Visibility.Visible);
            (d as TextProgressBar).ProgressIndicator.Visibility =
                (System.Convert.ToString(e.NewValue) != string.Empty ? Visibility.Collapsed : Visibility.Visible);
            (d as TextProgressBar).StatusText.Visibility =
                (System.Convert.ToString(e.NewValue) != string.Empty ? Visibility.Collapsed : Visibility.Visible);
        }

        /// <summary>
        /// Not a dependency property: it writes straight to LayoutPanel, so it cannot be bound and
        /// needs InitializeComponent to have run first.
        /// </summary>
        public Orientation Orientation
        {
            get { return this.LayoutPanel.Orientation; }
            set { this.LayoutPanel.Orientation = value; }
        }

        public int Percentage
        {
            get { return (int)GetValue(PercentageProperty); }
            set { SetValue(PercentageProperty, value); }
        }
        #endregion

        /// <summary>
        /// Clearing ErrorText fires TextChanged, which restores the bar and status text, but the
        /// control itself is then collapsed and stays hidden until something makes it visible
        /// again.
        /// </summary>
        private void OnErrorTextMouseDown(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show(this.ErrorTextBlock.Text);
            this.ErrorText = string.Empty;
            this.Visibility = Visibility.Collapsed;
        }
    }
}
