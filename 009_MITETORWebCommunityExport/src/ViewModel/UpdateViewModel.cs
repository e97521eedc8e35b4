/*
 * Backs the required-update dialog, which starts with the update-required message. The update
 * command swaps in the progress message, sets a wait cursor on the window passed as the parameter
 * and runs the update on a thread-pool thread. On success DidUpdate becomes true and the window is
 * closed on the main thread. If Update throws, the worker returns quietly, leaving the window open
 * with the progress message and DidUpdate still false.
 */
using MITETOR.StringResources;
using MITETOR.Utils.Client.Abstract;
using MITETOR.Utils.Client.Interface;
using MITETOR.Utils.Client.Tools;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;
using System;
using System.Threading;
using System.Windows.Input;

namespace MITETOR.WebCommunity.Export.ViewModel
{
    public class UpdateViewModel : ViewModelBase, IUpdateViewModel
    {
        private string _message;
        private ICommand _updateCommand;

		private IWebUpdateManager WebUpdateManager { get; set; }

        public UpdateViewModel(IWebUpdateManager webUpdateManager)
        {
            WebUpdateManager = webUpdateManager;
            Message = Strings.IDS_COMMON_UPDATE_REQUIRED;
            DidUpdate = false;
        }

        #region IUpdateViewModel

        public bool DidUpdate { get; set; }
        
        #region Properties

        public string Message
		{
			get {
				return _message;
			}
			private set {
				if (_message == value) 
					return;
				
                _message = value;
				OnPropertyChanged(nameof(Message));
			}
		}

		public ICommand UpdateCommand
		{
			get {
                if (_updateCommand == null)
                {
                    _updateCommand = new RelayCommand(DoUpdate);
                }
                return _updateCommand;
			}
		}

        #endregion

		#endregion

        private void DoUpdate(object window)
        {
            Message = Strings.IDS_COMMON_UPDATE_PROGRESS;
            (window as IWindow).Cursor = Cursors.Wait;

            ThreadPool.QueueUserWorkItem(x =>
            {
                try
                {
                    WebUpdateManager.Update();
                }
                catch (Exception)
                {
                    return;
                }
                // Set on the worker before the close is queued, so it is already true when the
                // window closes.
                DidUpdate = true;
                
				MainThread.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                    (window as IWindow).Close();
                }));
            });
        }
    }
}
