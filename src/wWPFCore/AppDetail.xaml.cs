/*
 * Displays one app entry's details in two passes. Refresh fills the icon, name, version, rating,
 * rating count and date right away, then blanks the remaining fields and screenshots. It then
 * queues Init on the Dispatcher, so the rest is filled in later on the UI thread. Setting AppEntry
 * only stores the entry and scrolls to the top; nothing is redrawn until Refresh is called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using wWP7;
using System.Windows.Media;

namespace wWPFCore
{
    /// <summary>
    /// Base Details
    /// </summary>
    public partial class AppDetail : UserControl
    {
        /// <summary>
        /// Once set, it never goes back to null, because the setter ignores null.
        /// </summary>
        AppEntry mApp;

        /// <summary>
        /// 構築
        /// </summary>
        public AppDetail()
        {
            InitializeComponent();

        }
        /// <summary>
        /// Get accessor for the app
        /// </summary>
        public AppEntry AppEntry
        {
            get
            {
                return mApp;
            }
            set
            {
                // A null value keeps the previous entry and scroll position.
                if (value != null)
                {
                    mApp = value;
                    scrollViewer.ScrollToHome();
                }
            }
        }

        /// <summary>
        /// Refresh
        /// </summary>
        public void Refresh()
        {
            try
            {
                if (mApp != null)
                {
                    iconImage.Source = ImagePathConverter.GetImageSource(mApp.Image);
                    nameText.Text = mApp.Name;
                    versionText.Text = mApp.Version;
                    // Format "0" prints a whole number, e.g. 12 as "12"; "0.00" prints two
                    // decimals, e.g. 4.5 as "4.50".
                    ratingCountText.Text = mApp.RatingCount.ToString("0");
                    ratingText.Text = mApp.Rating.ToString("0.00");
                    updateDateText.Text = mApp.UpdateDate.ToLongDateString();

                    sizeText.Text = string.Empty;
                    screenShotPanel.Children.Clear();
                    authorText.Text = string.Empty;
                    descriptionText.Text = string.Empty;
                    categoriesText.Text = string.Empty;
                    clientTypeText.Text = string.Empty;
                    languagesText.Text = string.Empty;

                    // Init runs after this method returns and reads mApp at that time. If AppEntry
                    // changes before then, the newer entry's details are shown.
                    Dispatcher.BeginInvoke( new System.Action(Init));
                }
            }
            catch (Exception)
            {
            }
        }

        void Init()
        {
            try
            {
                AppEntry app = mApp;
                // Package size and install size share one line, separated by a space.
                sizeText.Text = AppEntryBase.GetSizeAsString(app.PackageSize) + " " + AppEntryBase.GetSizeAsString(app.InstallSize);

                authorText.Text = app.Author;

                descriptionText.Text = app.Content + Environment.NewLine + Environment.NewLine;
                // An empty list keeps the blank text set in Refresh; otherwise each item gets its
                // own line.
                if (app.Categories.Count != 0)
                    categoriesText.Text = string.Join(Environment.NewLine, app.Categories.ToArray());

                if (app.ClientType.Count != 0)
                    clientTypeText.Text = string.Join(Environment.NewLine, app.ClientType.ToArray());

                if (app.SupportedLanguages.Count != 0)
                    languagesText.Text = string.Join(Environment.NewLine, app.SupportedLanguages.ToArray());

                if (app.ScreenShots.Count != 0)
                {
                    Border frame;
                    Image screenShot;
                    foreach( string shotFile in app.ScreenShots )
                    {
                        //Frame
                        frame = new Border();
                        frame.BorderBrush = new SolidColorBrush(Colors.Wheat);
                        frame.BorderThickness = new Thickness(1);

                        //Image
                        screenShot = new Image();
                        frame.Margin = new Thickness(4, 4, 4, 4);
                        frame.Width = 194;
                        frame.Height = 320;
                        frame.Child = screenShot; 
                        screenShot.Height = 320;
                        screenShot.Source = new ImageSourceConverter().ConvertFromString(
                            @"zip://" + 
                            ZuneBrowse.Version +  
                            "/images/" +
                            shotFile +
                            ".png") as ImageSource;

                        screenShotPanel.Children.Add(frame);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure is rethrown as a new exception carrying only the original message,
                // without the original as its inner exception.
                throw new System.Exception("GenerateTileError: "+ ex.Message+"\n\nPlease download a fresh copy of the ZuneBrowse data.");
            }
        }

    }
}
