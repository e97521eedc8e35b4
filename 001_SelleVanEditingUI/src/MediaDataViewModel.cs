using System.IO;
using System.Windows;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The media library panel (DataContext of EditMediaData): the media category of a movie's
    /// library, one MediaGroupViewModel per group (video, picture, audio), and how they are shown.
    /// </summary>
    public class MediaDataViewModel : CategoryViewModel
    {
        private AssetsViewMode _viewMode;
        private readonly Library _library;

        /// <summary>
        /// With isMain the editing screen's library panel over the current movie's library, shown
        /// in the configured view mode; else a media panel of its own over the template movie's
        /// library (the template dialog's).
        /// </summary>
        public MediaDataViewModel(TreeViewItemViewModel parent, bool isMain)
            : this(parent, (isMain ? EditingViewSolution.Current.Library : EditingSolution.Manager.CurrentTitle.TemplateMovie.Library) as Library)
        {
            IsMain = isMain;
            if (isMain)
            {
                _viewMode = (AssetsViewMode)EditingSolution.Configuration.Assets.MediaDataViewMode;
            }
        }

        private MediaDataViewModel(TreeViewItemViewModel parent, Library library)
            : base(library.MediaCategory, parent)
        {
            _library = library;
        }

        public bool IsMain { get; private set; }

        #region Import

        /// <summary>
        /// The library of this panel, which the import (ImportCommand, ImportAVCHDCommand: the
        /// editing view model hands them on) adds media to.
        /// </summary>
        internal Library Library
        {
            get { return _library; }
        }

        /// <summary>
        /// "File" and "FOLDER" are taken while no other import runs. "CAMCORDER" and "AVCHD:x" are
        /// refused: they need the capture engine, which finds no device here.
        /// </summary>
        internal bool CanImport(object param)
        {
            return ("File".Equals(param) || "FOLDER".Equals(param)) && !MediaAssetManager.Instant.IsAddingFiles();
        }

        internal void Import(object param)
        {
            if ("File".Equals(param))
            {
                ImportFiles();
            }
            else if ("FOLDER".Equals(param))
            {
                ImportFolder();
            }
        }

        /// <summary>
        /// Adds the media files picked in the file dialog.
        /// </summary>
        private void ImportFiles()
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

            string initialDir = EditingSolution.Configuration.Editing.OpenFileDialogInitialDirectory;
            if (!string.IsNullOrEmpty(initialDir))
            {
                DirectoryInfo d = new DirectoryInfo(initialDir);
                if (d.Exists)
                {
                    dlg.InitialDirectory = d.FullName;
                }
            }

            dlg.Multiselect = true;
            dlg.RestoreDirectory = true;
            dlg.CheckFileExists = true;
            dlg.Filter = Strings.EditingUIEditPageFileBrowserFilter;
            dlg.FilterIndex = 1;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                AddMediaFiles(dlg.FileNames, true);
                GAnalyticsHelper.Instance.TrackEvent(EventCategories.Level2, EventActions.ImportFileInEditing, EventLabels.Editing, EventScreens.EditingScreen);
            }
        }

        /// <summary>
        /// Adds the supported media files directly in the picked folder.
        /// </summary>
        private void ImportFolder()
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.SelectedPath = EditingSolution.Configuration.Editing.OpenFileDialogInitialDirectory;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                AddMediaFiles(AssetCommands.GetFolderImportFiles(dlg.SelectedPath, Strings.EditingUIEditPageFileBrowserFilter), true);
                GAnalyticsHelper.Instance.TrackEvent(EventCategories.Level2, EventActions.ImportAVCHDInEditing, EventLabels.Editing, EventScreens.EditingScreen);
            }
        }

        #endregion Import

        /// <summary>
        /// The panel's view, set when it is loaded; drag adorners are laid over it.
        /// </summary>
        public FrameworkElement View { get; set; }

        /// <summary>
        /// True while files are being added to the library; the groups select what arrives then.
        /// </summary>
        public bool IsAddingAssets { get; private set; }

        /// <summary>
        /// Adds the files to the panel's library; its groups list them.
        /// </summary>
        public void AddMediaFiles(string[] fileNames, bool selectAdded)
        {
            if (fileNames == null || fileNames.Length == 0)
            {
                return;
            }
            IsAddingAssets = true;
            try
            {
                _library.AddMediaAssetAsync(fileNames, selectAdded);
            }
            finally
            {
                IsAddingAssets = false;
            }
        }

        /// <summary>
        /// The view mode the user picks in the library's filter bar (EditMediaCategory's ViewModeSelector);
        /// the main panel keeps it in the settings. The groups are regrouped and sorted for the new mode.
        /// </summary>
        public AssetsViewMode ViewMode
        {
            get { return _viewMode; }
            set
            {
                if (_viewMode != value)
                {
                    _viewMode = value;
                    if (IsMain)
                    {
                        EditingSolution.Configuration.Assets.MediaDataViewMode = (SelleVan.Common.ViewMode)value;
                    }
                    OnPropertyChanged("ViewMode");
                    foreach (TreeViewItemViewModel child in Children)
                    {
                        IMediaGroupViewModel group = child as IMediaGroupViewModel;
                        if (group != null)
                        {
                            group.UpdateGroupSilently(true);
                        }
                    }
                }
            }
        }

        private MediaGroupType _selectedMediaType;

        /// <summary>
        /// The kind of media on the library tab the user picked (video, picture, audio; None for others).
        /// </summary>
        public MediaGroupType SelectedMediaType
        {
            get { return _selectedMediaType; }
            set
            {
                if (_selectedMediaType != value)
                {
                    _selectedMediaType = value;
                    OnPropertyChanged("SelectedMediaType");
                }
            }
        }
    }
}
