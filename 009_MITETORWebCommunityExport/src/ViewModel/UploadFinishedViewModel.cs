/*
 * Backs the summary view shown after an upload ends, comparing how many of the given media items
 * reached ResultType.DONE with the size of the whole list. The header text, the visibility of the
 * details button and the thumbnail all come from that list and the community name.
 * ShowDetailsCommand collects the items that did not reach DONE and passes them with a message to
 * the view model factory. It then opens the details window it gets from the view factory as a
 * modal dialog owned by the upload window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MITETOR.WebCommunity.Export.Model;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;
using MITETOR.WebCommunity.Export.View.Interfaces;
using System.Windows;
using System.Windows.Input;
using MITETOR.Utils.Client.Interface;
using MITETOR.Utils.Client.Tools;
using System.Windows.Media.Imaging;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.StringResources;
using MITETOR.Utils.Client.Abstract;


namespace MITETOR.WebCommunity.Export.ViewModel
{
    public class UploadFinishedViewModel : ViewModelBase, IUploadFinishedViewModel
    {
        private ICommand _closeCommand;
        private ICommand _tellAFriendCommand;
        private ICommand _viewOnlineCommand;
        private ICommand _showDetailsCommand;
        /// <summary>
        /// Null until TotalUploaded is first read. The count is then cached, so result changes made
        /// afterwards are not picked up.
        /// </summary>
        private int? _totalUploaded;

        public string CommunityName { get; set; }

        private IList<IMediaItem> MediaItems { get; set; }

        private IViewFactory ViewFactory { get; set; }

        private IViewModelFactory ViewModelFactory { get; set; }

        public UploadFinishedViewModel(string communityName, 
            IList<IMediaItem> mediaItems,
            IViewFactory viewFactory,
            IViewModelFactory viewModelFactory)
        {
            CommunityName = communityName;
            MediaItems = mediaItems;
            ViewFactory = viewFactory;
            ViewModelFactory = viewModelFactory;
        }

        public string UploadHeader
        {
            get
            {
                // One successful item is enough for the success header. With 3 of 5 items done the
                // success text is used; with 0 of 5 the failure text is used.
                if (TotalUploaded > 0)
                {
                    return String.Format(Strings.IDS_EXPORT_UPLOADTOXSUCCESSFUL, CommunityName);
                }
 
                return String.Format(Strings.IDS_EXPORT_UPLOADTOXFAILED, CommunityName);
            }
        }

        public string UploadMessage
        {
            get
            {
                if (TotalUploaded > 0)
                {
                    return string.Empty;
                }

                return string.Empty;
            }
        }

        public int TotalUploaded
        {
            get
            {
                if (!_totalUploaded.HasValue)
                {
                    // Counts the items whose result is DONE, computed on the first read only.
                    _totalUploaded = MediaItems.Where(item => item.Result == ResultType.DONE).ToList().Count;
                }
                return _totalUploaded.Value;
            }
        }

        public int TotalItemCount
        {
            get { return MediaItems.Count; }
        }

        public Visibility DetailsVisibility
        {
            get {
                // The details button shows as soon as one item is not DONE; for example, 4
                // uploaded out of 5 makes it visible. When every item succeeded it is Hidden
                // rather than Collapsed, so it still takes up its layout space.
                if (TotalItemCount != TotalUploaded)
                    return Visibility.Visible;

                return Visibility.Hidden;
            }
        }

        public BitmapFrame Thumbnail
        {
            get
            {
                // Always shows the first item's thumbnail, so the list must hold at least one
                // item.
                return MediaItems[0].Thumbnail;
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    // The command parameter is expected to be the window to close, since it is
                    // cast to IWindow.
                    _closeCommand = new RelayCommand(param => {

                        (param as IWindow).Close();
                    });
                }
                return _closeCommand;
            }
        }

        public ICommand TellAFriendCommand
        {
            get
            {
                if (_tellAFriendCommand == null)
                {
                    _tellAFriendCommand = new RelayCommand(param => {

                    },
                    param => {

                        return false;
                    });
                }
                return _tellAFriendCommand;
            }
        }

        public ICommand ViewOnlineCommand
        {
            get
            {
                if (_viewOnlineCommand == null)
                {
                    _viewOnlineCommand = new RelayCommand(param => {

                    },
                    param => {

                        return false;
                    });
                }
                return _viewOnlineCommand;
            }
        }

        public ICommand ShowDetailsCommand
        {
            get
            {
                if (_showDetailsCommand == null)
                {
                    _showDetailsCommand = new RelayCommand(param => {

                        // Every item whose result is not DONE is listed. That includes items
                        // cancelled by the user and items that failed before their upload began.
                        var list = MediaItems.Where(item => item.Result != ResultType.DONE).ToList();

                        //Files couldn't be uploaded
                        string message = String.Format("The following files couldn't be uploaded to {0}", CommunityName);

                        // The factory gets the filtered list, not all items, so the details window
                        // lists only the items that did not upload.
                        IDetailsViewModel viewmodel = ViewModelFactory.CreateDetailsViewModel(list, message);
                        IWindow window = ViewFactory.CreateDetailsView(viewmodel);
                        // The summary's upload window becomes the owner. ShowDialog then blocks
                        // this command until the details window is closed.
                        window.Owner = ViewFactory.UploadWindowView;
                        window.ShowDialog();
                    });
                }
                return _showDetailsCommand;
            }
        }
    }
}
