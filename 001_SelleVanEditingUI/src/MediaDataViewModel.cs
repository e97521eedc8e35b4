using System.Windows;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;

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
                ViewMode = (AssetsViewMode)EditingSolution.Configuration.Assets.MediaDataViewMode;
            }
        }

        private MediaDataViewModel(TreeViewItemViewModel parent, Library library)
            : base(library.MediaCategory, parent)
        {
            _library = library;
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
