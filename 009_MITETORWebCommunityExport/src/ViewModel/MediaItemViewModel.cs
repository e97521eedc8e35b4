/*
 * Exposes one media item's title, description and thumbnail for binding. Title and description
 * write straight through to the wrapped item and raise a change notification only when the new
 * value differs from the item's current one.
 */
using MITETOR.Utils.Client.Abstract;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;
using System.Windows.Media.Imaging;

namespace MITETOR.WebCommunity.Export.ViewModel
{
    public class MediaItemViewModel : ViewModelBase, IMediaItemViewModel
    {
        private IMediaItem MediaItem { get; set; }

        public MediaItemViewModel (IMediaItem mediaItem)
        {
            MediaItem = mediaItem;
        }

        #region IMediaItemViewModel

        public string Title {
            get { 
                return MediaItem.Title;
            }
            set {
                if (MediaItem.Title == value) 
                    return;
                
                MediaItem.Title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string Description {
            get { 
                return MediaItem.Description;
            }
            set {
                if (MediaItem.Description == value) 
                    return;
                
                MediaItem.Description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// A read-only pass-through, and this class never raises a change notification for it.
        /// </summary>
        public BitmapFrame Thumbnail
        {
            get { 
                return MediaItem.Thumbnail;
            }
        }

        #endregion
    }
}
