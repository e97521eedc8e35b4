/*
 * Describes one text preset with its thumbnail and gives a command that deletes it by thumbnail
 * path through the font view model.
 */
using System.Windows.Input;
using System.Windows.Media;
using SelleVan.Common;
using SelleVan.Editing.Serialization;

namespace SelleVan.EditingUI
{
    public class TextPreSetting
    {
        private FontPropertyViewModel _viewModel;
        public TextPreSetting(FontPropertyViewModel viewModel, string thumbnailPath)
        {
            ThumbnailPath = thumbnailPath;
            _viewModel = viewModel;
        }
        public FXPropertyTextPreSetting TextSetting
        {
            get;
            set;
        }

        public bool IsCustom
        {
            get;
            set;
        }

        public string ThumbnailPath
        {
            get;
            private set;
        }

        public ImageSource Thumbnail
        {
            get;
            set;
        }

        /// <summary>
        /// A new command is built on each read, tied to this preset's thumbnail path.
        /// </summary>
        public ICommand RemoveSelfCommand
        {
            get
            {
                return new FontRemoveSelfCommand(_viewModel, true, ThumbnailPath);
            }
        }
    }

    public class FontRemoveSelfCommand : ViewModelCommandBase<FontPropertyViewModel>
    {
        private string _thumbnailPath = string.Empty;
        public FontRemoveSelfCommand(FontPropertyViewModel viewModel, bool isBind2Enable, string thumbnailPath)
            : base(viewModel, isBind2Enable)
        {
            _thumbnailPath = thumbnailPath;
        }

        /// <summary>
        /// With no view model nothing happens; otherwise the custom font stored under the thumbnail
        /// path is deleted.
        /// </summary>
        public override void Execute(object parameter)
        {
            if (viewModel != null)
            {
                viewModel.DeleteCustomerFont(_thumbnailPath);
            }
        }
    }
}
