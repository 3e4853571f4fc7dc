/*
 * Shows a single reused window that lists an IsfManager's store as a tree and lets the user
 * export, delete, import files or a folder, and open entries. ShowDlg creates the window once and
 * keeps it in a static field; later calls hand the existing window the new manager. The Closed
 * handler clears that field, so the next call builds a fresh window. TreeUpdate rebuilds the whole
 * tree from GetDirectories, starting at the empty path and recursing into every directory: on
 * load, on a manager change, and after a successful delete or import. Each button handler passes
 * the selected item's RemoteFileInfo, or null for the root or no selection, to the matching
 * IsfManager call. BitmapImageExtender is a separate helper that loads a BitmapImage from a copy
 * of a stream.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.SmartDevice.Connectivity;
using wWP7;
using System.IO;
using System.Windows.Input;

namespace wWPFCore
{
    /// <summary>
    /// DataStore Window
    /// </summary>
    public partial class AppDataStoreDlg : Window
    {
        /// <summary>
        /// The one instance shared by all ShowDlg calls; null when none is open, after it was
        /// closed, or after showing it failed.
        /// </summary>
        static AppDataStoreDlg mDlg;

        /// <summary>
        /// Source for every tree query and every button action; TreeUpdate leaves the tree
        /// untouched while it is null.
        /// </summary>
        IsfManager mIsfManager;


        /// <summary>
        /// Constructor
        /// </summary>
        public AppDataStoreDlg(IsfManager isfManager)
        {
            // Stored directly rather than through the isfManager setter, so no tree is built here;
            // Window_Loaded does the first build.
            mIsfManager = isfManager;
            InitializeComponent();
            
        }

        /// <summary>
        /// Show DataStore Dialog
        /// </summary>
        public static void ShowDlg(IsfManager isfManager, string title)
        {
            try
            {
                if (mDlg == null)
                {
                    mDlg = new AppDataStoreDlg(isfManager);
                }
                else
                {
                    // Going through the property means the tree is rebuilt only when a different
                    // manager is passed; the same manager leaves the current tree as it is.
                    mDlg.isfManager = isfManager;
                }
                mDlg.Title = title;

                mDlg.Closed += new EventHandler(mDlgClosed);
                // Show is modeless, so ShowDlg returns while the window stays open.
                mDlg.Show();
                mDlg.BringIntoView();

            }
            catch
            {
                // Any failure while creating or showing the window lands here, including the
                // constructor, in which case mDlg is still null and there is nothing to close.
                System.Windows.Forms.MessageBox.Show("DataStore not available.");
                if (mDlg != null) mDlg.Close();
                mDlg = null;
            }
        }

        /// <summary>
        /// Dialog Closed
        /// </summary>
        static void mDlgClosed(object sender, EventArgs e)
        {
            // Drops the static reference so a later ShowDlg builds a new window instead of reusing
            // a closed one, which WPF cannot show again.
            mDlg = null;
        }

        /// <summary>
        /// Access our ISF Manager
        /// </summary>
        public IsfManager isfManager
        {
            get { return mIsfManager; }
            set 
            {
                // The reference check avoids a full rebuild, which queries the store once per
                // directory, when the same manager is set again.
                if (mIsfManager != value)
                {
                    mIsfManager = value;
                    TreeUpdate();
                }
            }
        }

        /// <summary>
        /// Loaded
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TreeUpdate();
        }
          
        /// <summary>
        /// Update Tree
        /// </summary>
        void TreeUpdate()
        {
            // An exception from the manager ends the rebuild, leaving whatever items were added up
            // to that point.
            try
            {
                //Check
                if (mIsfManager == null)
                {
                    return;
                }

                //Clear Tree
                directoryTree.Items.Clear();

                
                //Root
                TreeViewItem root = new TreeViewItem();
                // The root is labelled with the manager's Guid. Its null Tag makes every handler
                // pass null when it is selected, and its empty Uid sets it apart from the "1" and
                // "0" of the other items.
                root.Header = mIsfManager.Guid;
                root.Tag = null;
                root.Uid = string.Empty;
                directoryTree.Items.Add( root );

                //Add directories
                GetFilesAsHeaders(root, mIsfManager.GetDirectories(string.Empty));

            }
            catch
            {
            }
            
            
        }

        /// <summary>
        /// Get files as headers
        /// </summary>
        void GetFilesAsHeaders(TreeViewItem tree, List<RemoteFileInfo> files)
        {
            this.Cursor = Cursors.Wait;

            try
            {
                // Every level is shown expanded, since the whole tree is loaded up front rather
                // than on demand.
                tree.IsExpanded = true;
                foreach( RemoteFileInfo file in files )
                {
                    //Header
                    TreeViewItem header = new TreeViewItem();
                    header.Header = Path.GetFileName(file.Name);
                    header.Tag = file;
                    header.Selected += new RoutedEventHandler(headerSelected);
                    header.IsExpanded = true;
                    // Uid records the kind of entry: "1" for a directory, "0" for a file.
                    header.Uid = (file.IsDirectory()) ? "1" : "0";

                    //Add to the tree
                    tree.Items.Add(header);

                    //Recurse
                    if (header.Tag != null && (header.Tag as RemoteFileInfo).IsDirectory())
                    {
                        // The folder's full path in the store is passed back to GetDirectories.
                        string directory = (header.Tag as RemoteFileInfo).Name;
                        // Depth-first: a directory's children go beneath it before its next
                        // sibling is added. For example, folder A holding file x, followed by
                        // folder B, gives A with x nested under it, then B.
                        GetFilesAsHeaders(header, mIsfManager.GetDirectories(directory));
                    }
                }
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }


        /// <summary>
        /// Selected
        /// </summary>
        void headerSelected(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Export
        /// </summary>
        void btnExport_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                dlg.ShowNewFolderButton = true;
                // Nothing happens unless the user confirms a target folder.
                System.Windows.Forms.DialogResult dlgResult = dlg.ShowDialog();
                if (dlgResult == System.Windows.Forms.DialogResult.OK)
                {
                    this.Cursor = Cursors.Wait;
                    try
                    {
                        // SelectedItem is null when nothing is selected, which is taken like the
                        // root's null Tag here, in the other button handlers and on double click.
                        TreeViewItem item = directoryTree.SelectedItem as TreeViewItem;
                        RemoteFileInfo file = item == null ? null : item.Tag as RemoteFileInfo;
                        mIsfManager.Export(dlg.SelectedPath, file, true);
                    }
                    finally
                    {
                        this.Cursor = Cursors.Arrow;
                    }
                }
            }
        }

        /// <summary>
        /// Delete
        /// </summary>
        void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Continue and delete?", string.Empty, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                this.Cursor = Cursors.Wait;
                try
                {
                    TreeViewItem item = directoryTree.SelectedItem as TreeViewItem;
                    RemoteFileInfo file = item == null ? null : item.Tag as RemoteFileInfo;
                    // The tree is rebuilt only when Delete reports success, so a failed delete
                    // keeps the current view and selection.
                    if (mIsfManager.Delete(file))
                    {
                        TreeUpdate();
                    }
                }
                finally
                {
                    this.Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Import
        /// </summary>
        void btnImport_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.InitialDirectory = @"c:\";
            // Multiselect lets several files reach Import in one call through FileNames.
            // RestoreDirectory puts the process's current directory back after the dialog closes.
            dlg.Multiselect = true;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.Cursor = Cursors.Wait;
                try
                {
                    TreeViewItem item = directoryTree.SelectedItem as TreeViewItem;
                    RemoteFileInfo file = item == null ? null : item.Tag as RemoteFileInfo;
                    // Import receives the selected entry, or null, together with every chosen file
                    // path; the tree is rebuilt only when it returns true.
                    if (mIsfManager.Import(file, dlg.FileNames))
                    {
                        TreeUpdate();
                    }
                }
                finally
                {
                    this.Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Import Folder
        /// </summary>
        void btnImportFolder_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                dlg.ShowNewFolderButton = true;
                System.Windows.Forms.DialogResult dlgResult = dlg.ShowDialog();
                if (dlgResult == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                    // Unlike the other handlers the wait cursor is set inside try, so the finally
                    // still resets it if the import throws.
                    this.Cursor = Cursors.Wait;
                    TreeViewItem item = directoryTree.SelectedItem as TreeViewItem;
                    RemoteFileInfo file = item == null ? null : item.Tag as RemoteFileInfo;
                    // This overload takes the chosen folder path instead of a list of files; as
                    // with file import, the tree is rebuilt only on a true result.
                    if (mIsfManager.Import(file, dlg.SelectedPath))
                    {
                        TreeUpdate();
                    }
                    }
                    finally
                    {
                    this.Cursor = Cursors.Arrow;
                    }       
                }
            }
        }

        /// <summary>
        /// Open
        /// </summary>
        void directoryTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = directoryTree.SelectedItem as TreeViewItem;
            RemoteFileInfo file = item == null ? null : item.Tag as RemoteFileInfo;
            // Acts on whatever item is selected when the double click arrives, which may be the
            // root or nothing, giving null.
            mIsfManager.OpenRemoteFile(file);
        }
    }

    public static class BitmapImageExtender
    {
        /// <summary>
        /// Copies the source into a new MemoryStream so the bitmap reads from its own copy. The
        /// source is rewound to 0 first, so it must be seekable, and it is copied from its start
        /// whatever its position was.
        /// </summary>
        public static void SetSource(this System.Windows.Media.Imaging.BitmapImage bitmap, Stream streamSource)
        {
            bitmap.BeginInit();
            var stream = new MemoryStream();
            streamSource.Position = 0;
            streamSource.CopyTo(stream);
            // CopyTo leaves the copy at its end, so it is rewound here; otherwise the bitmap would
            // read nothing.
            stream.Position = 0;
            bitmap.StreamSource = stream;
            // StreamSource has to be set between BeginInit and EndInit; EndInit completes the
            // initialization with it.
            bitmap.EndInit();
        }
    }
}
