/*
 * Hosts the upload window's content and swaps it from the upload view to the summary view once the
 * upload ends. On load it hands DidUploadCommand to the upload view model as DoWhenDone and then
 * asks the view factory for the upload view. When that command runs, it builds a summary view
 * model from the upload view model's community name and items and puts the resulting view into
 * MainControl. Closing the window passes the close on to the view model bound to the current
 * control and posts DialogDidClose.
 */
using System.Windows.Controls;
using System.Windows.Input;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;
using MITETOR.WebCommunity.Export.View.Interfaces;
using MITETOR.Utils.Client.NotificationCenter;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;
using MITETOR.WebCommunity.Export.Model;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.Utils.Client.Abstract;
using MITETOR.Utils.Client.Tools;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.ViewModel
{
    public class UploadWindowViewModel : ViewModelBase, IUploadWindowViewModel
    {
        private UserControl _mainControl;

        private ICommand _didUploadCommand;

        private IUploadViewModel UploadViewModel { get; set; }
        private IViewFactory ViewFactory { get; set; }
        private IViewModelFactory ViewModelFactory { get; set; }

        public UploadWindowViewModel(
            IUploadViewModel uploadViewModel,
            IViewFactory viewFactory,
            IViewModelFactory viewModelFactory)
        {
            UploadViewModel = uploadViewModel;
            ViewFactory = viewFactory;
            ViewModelFactory = viewModelFactory;
        }

        private INotificationCenter _notificationCenter;
        public INotificationCenter NotificationCenter
        {
            get
            {
                return MITETOR.Utils.Client.NotificationCenter.NotificationCenter.SafeGet(_notificationCenter);
            }
            set
            {
                MITETOR.Utils.Client.NotificationCenter.NotificationCenter.SafeSet(ref _notificationCenter, value);
            }
        }

        public string NotifierId
        {
            get
            {
                return "MITETOR.WebCommunity.Export.UploadWindowViewMode";
            }
        }

        #region IViewModel Members
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // DoWhenDone is set before the upload view exists, so it is already in place whenever
            // the upload finishes.
            UploadViewModel.DoWhenDone = DidUploadCommand;
            MainControl = ViewFactory.CreateUploadView(UploadViewModel);
        }

		public override void ViewDidClose()
		{
            (MainControl.DataContext as IViewModel).ViewDidClose();
            NotificationCenter.Post(this, Model.Notifications.DialogDidClose, null, true);
        }
        #endregion

        /// <summary>
        /// MainControl
        /// </summary>
        public UserControl MainControl
        {
            get
            {
                return _mainControl;
            }
            set
            {
                if (_mainControl == value)
                    return;

                _mainControl = value;
                // Views bound to MainControl are told about the change, which is how the window's
                // content switches from the upload view to the summary view.
                OnPropertyChanged("MainControl");
            }
        }
       
        public ICommand DidUploadCommand
        {
            get
            {
                if (_didUploadCommand == null)
                {
                    _didUploadCommand = new RelayCommand(param =>
                                                         {
                                                             // The summary receives the same item list, on which
                                                             // the upload has already recorded each result code.
                                                             IUploadFinishedViewModel viewModel = ViewModelFactory.CreateUploadFinishedViewModel(UploadViewModel.CommunityName, UploadViewModel.MediaItems);
                                                             // Replacing MainControl swaps the window's content
                                                             // to the summary view; the upload view model stays
                                                             // referenced through UploadViewModel.
                                                             MainControl = ViewFactory.CreateUploadFinishedView(viewModel);
                                                         }
                    );
                }
                return _didUploadCommand;
            }
        }
    }
}
