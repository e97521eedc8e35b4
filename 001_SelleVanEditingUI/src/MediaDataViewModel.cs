using System.Windows;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The media library panel (DataContext of EditMediaData): its media groups and how they are shown.
    /// </summary>
    public class MediaDataViewModel : TreeViewItemViewModel
    {
        private AssetsViewMode _viewMode;

        public MediaDataViewModel(TreeViewItemViewModel parent)
            : base(parent)
        {
        }

        /// <summary>
        /// A media panel of its own (e.g. the template dialog's); with isMain it is the editing
        /// screen's library panel.
        /// </summary>
        public MediaDataViewModel(TreeViewItemViewModel parent, bool isMain)
            : base(parent)
        {
            IsMain = isMain;
        }

        public bool IsMain { get; private set; }

        /// <summary>
        /// The panel's view, set when it is loaded; drag adorners are laid over it.
        /// </summary>
        public FrameworkElement View { get; set; }

        /// <summary>
        /// True while files are being added to the library; the groups select what arrives then.
        /// </summary>
        public bool IsAddingAssets { get; private set; }

        /// <summary>
        /// Adds the files to the movie's library.
        /// </summary>
        public void AddMediaFiles(string[] fileNames, bool selectAdded)
        {
            if (fileNames == null || fileNames.Length == 0 || EditingViewSolution.Current == null)
            {
                return;
            }
            IsAddingAssets = true;
            try
            {
                EditingViewSolution.Current.Library.AddMediaAssetAsync(fileNames, selectAdded);
            }
            finally
            {
                IsAddingAssets = false;
            }
        }

        public AssetsViewMode ViewMode
        {
            get { return _viewMode; }
            set
            {
                if (_viewMode != value)
                {
                    _viewMode = value;
                    OnPropertyChanged("ViewMode");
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
