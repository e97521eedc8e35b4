using System;
using System.IO;
using System.Windows;
using Ellemex.Framework.Picker.ViewModels;

namespace Ellemex.Framework.Picker
{
    /// <summary>
    /// The folder browser's view: shows the BrowserViewModel's tree and returns the folder the
    /// user confirms.
    /// </summary>
    public partial class BrowserWindow : UXLibrary.Controls.ToolWindow
    {
        private BrowserViewModel _browser;

        /// <summary>
        /// Opens the tree at startFolder when it is a file-system path.
        /// </summary>
        public BrowserWindow(string startFolder)
        {
            InitializeComponent();
            _browser = new BrowserViewModel();
            _browser.InitialUri = FolderUri(startFolder);
            _browser.FolderTree = FolderTreeList;
            DataContext = _browser;
        }

        /// <summary>
        /// The chosen folder's path; null until the user confirms one.
        /// </summary>
        public string SelectedPath { get; private set; }

        /// <summary>
        /// Folder Uris end with a separator (FileSystemFolderData.RetrieveUri), so the initial
        /// Uri does too, to compare equal to the folder's own.
        /// </summary>
        private static Uri FolderUri(string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return null;
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                folder += Path.DirectorySeparatorChar;
            Uri uri;
            if (Uri.TryCreate(folder, UriKind.Absolute, out uri) && uri.IsFile)
                return uri;
            return null;
        }

        /// <summary>
        /// Null when no folder is current or it has no file-system path (such as Computer).
        /// </summary>
        private string CurrentFolderPath
        {
            get
            {
                FolderItemViewModel folder = _browser.CurrentFolder;
                if (folder == null || folder.Uri == null || !folder.Uri.IsFile)
                    return null;
                return folder.Uri.LocalPath;
            }
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            string path = CurrentFolderPath;
            if (path == null)
                return;
            SelectedPath = path;
            this.DialogResult = true;
        }

        /// <summary>
        /// Creates a folder in the current one; the folder's watcher adds it to the tree.
        /// </summary>
        private void OnNewFolder(object sender, RoutedEventArgs e)
        {
            string path = CurrentFolderPath;
            if (path == null)
                return;
            NewFolderDialog dialog = new NewFolderDialog(path);
            dialog.Owner = this;
            if (dialog.ShowDialog() == true)
                _browser.CurrentFolder.IsExpanded = true;
        }

        /// <summary>
        /// Ends the folders' scans and file-system watchers.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            _browser.OnStop();
        }
    }
}
