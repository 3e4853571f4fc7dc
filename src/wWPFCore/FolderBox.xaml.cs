/*
 * A folder path field whose Text can be set by a binding or by a folder picker. The browse button
 * opens the picker at the current Text. When the user picks a different folder, it writes the path
 * to Text, pushes it to the bound source and raises the bubbling TextChanged event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace wWPFCore
{
	/// <summary>
	/// User control for entering a segmented field.
	/// </summary>
	public partial class FolderBox : UserControl
	{
        /// <summary>
        /// Constructor
        /// </summary>
		public FolderBox()
		{
			this.InitializeComponent();
        }

        //Dependencies
		public static DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
			typeof(FolderBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		/// <summary>
		/// Bubbles, so any ancestor element of the FolderBox can handle it.
		/// </summary>
		public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent(
			"TextChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FolderBox));
        
        /// <summary>
        /// Accessor for the user typable text.
        /// </summary>
        public string Text
        {
            get { return this.GetValue(TextProperty) as string; }
            set { this.SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Browse
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                // The picker opens at the path currently held in Text.
                dlg.SelectedPath = Text;
                dlg.ShowNewFolderButton = true;
                System.Windows.Forms.DialogResult dlgResult = dlg.ShowDialog();
                if (dlgResult == System.Windows.Forms.DialogResult.OK)
                {
                    // Choosing the same folder again changes nothing and raises no event.
                    if (Text != dlg.SelectedPath)
                    {
                        Text = dlg.SelectedPath;
                        BindingExpression exp = this.GetBindingExpression(TextProperty);
                        // Skipped when Text has no binding; otherwise the source receives the new
                        // path right away.
                        if (exp != null)
                        {
                            exp.UpdateSource();
                        }
                        this.RaiseEvent(new RoutedEventArgs(TextChangedEvent));
                    }
                }
            }

        }
    
		/// <summary>
		/// Add / Remove handlers for the Text property change event.
		/// </summary>
		public event RoutedEventHandler TextChanged
		{
			// Handlers are stored with the element's routed event system, so they run when
			// browsing raises TextChangedEvent.
			add { this.AddHandler(TextChangedEvent, value); }
			remove { this.RemoveHandler(TextChangedEvent, value); }
		}
	}
}
