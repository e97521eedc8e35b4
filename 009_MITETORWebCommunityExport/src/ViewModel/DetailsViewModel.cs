/*
 * Turns a list of media items into rows for a details window, each row holding the item's title,
 * its result code and a text explaining that result, shown under a message passed in. The rows are
 * built once, on the first read of MediaItemResults, from the list given to the constructor.
 * Changes made to that list or to its items after that first read do not show up. CloseCommand
 * closes the window passed to it as the command parameter.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MITETOR.StringResources;
using MITETOR.Utils.Client.Abstract;
using MITETOR.Utils.Client.Interface;
using MITETOR.Utils.Client.Tools;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;


namespace MITETOR.WebCommunity.Export.ViewModel
{
    public class DetailsViewModel : ViewModelBase, IDetailsViewModel
    {
        /// <summary>
        /// Null until MediaItemResults is first read; after that it holds the rows built from
        /// MediaItems and is never rebuilt.
        /// </summary>
        private ObservableCollection<IMediaItemResult> _mediaItemResults;
        private string _message;

        private ICommand _closeCommand;

        private IList<IMediaItem> MediaItems
        {
            get;
            set;
        }

        public DetailsViewModel(IList<IMediaItem> mediaItems, string message)
        {
            MediaItems = mediaItems;
            Message = message;
        }

        public ObservableCollection<IMediaItemResult> MediaItemResults
        {
            get
            {
                if (_mediaItemResults == null)
                {
                    _mediaItemResults = GetMediaItemResults();
                }

                return _mediaItemResults;
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                // An unchanged value raises no change notification, so bound views are not
                // refreshed for nothing.
                if (_message == value)
                    return;

                _message = value;
                OnPropertyChanged("Message");
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    // The command parameter is expected to be the window itself, because it is
                    // cast to IWindow before Close is called on it.
                    _closeCommand = new RelayCommand(param => (param as IWindow).Close());
                }
                return _closeCommand;
            }
        }
        
        private ObservableCollection<IMediaItemResult> GetMediaItemResults()
        {
            ObservableCollection<IMediaItemResult> results = new ObservableCollection<IMediaItemResult>();

            foreach (IMediaItem mediaItem in MediaItems)
            {
                string details = string.Empty;

                // An error text stored on the item wins over the generic text for its result code.
                // For example, a server message kept with WTS_ERROR is shown exactly as the server
                // sent it.
                if (!string.IsNullOrEmpty(mediaItem.ErrorDescription))
                {
                    details = mediaItem.ErrorDescription;
                }
                else switch (mediaItem.Result)
                    {

                        case ResultType.UNSUPPORTED_FORMAT: 
                            // Only unsupported formats pass the item's MIME type into the
                            // description lookup. Every other result code gets the plain
                            // description.
                            details = mediaItem.Result.GetLocalizableDescription(mediaItem.MimeType);
                            break;

                        default:
                            details = mediaItem.Result.GetLocalizableDescription();
                            break;
                    }

                // The item id goes to the row's constructor, and the title, details text and
                // result code are copied onto the row.
                MediaItemResult result = new MediaItemResult(mediaItem.Id)
                {
                    Title = mediaItem.Title,
                    Details = details,
                    Result = mediaItem.Result
                };
                results.Add(result);
            }

            return results;
        }
    }
}
