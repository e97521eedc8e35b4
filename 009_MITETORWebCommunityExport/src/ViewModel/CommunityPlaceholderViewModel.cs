/*
 * Backs the panel shown for a signed-in community: it lists the media items to upload, supplies
 * the community's property panel, shows who is signed in and offers sign-out and terms-of-use
 * commands. Media item view models are cached by item id, and the property view model is kept once
 * adopted, so repeated reads of MediaItems and PropertiesControl reuse the same state. The
 * signed-in user name is fetched lazily on a thread-pool thread and published back on the UI
 * thread through MainThread. The sign-out result is published back the same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MITETOR.StringResources;
using MITETOR.Utils.Client.Abstract;
using MITETOR.Utils.Client.Tools;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Export.View.Interfaces;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;

namespace MITETOR.WebCommunity.Export.ViewModel
{
    public class CommunityPlaceholderViewModel : ViewModelBase, ICommunityPlaceholderViewModel
    {
        #region Private Properties

        private IList<IMediaItem> _mediaItems;
        private ICommand _changeUserCommand;
        private ICommand _termsOfUseCommand;
        private Cursor _cursor;
        private string _currentUser;
        private IPropertyViewModel _propertyViewModel;
        /// <summary>
        /// Keyed by media item id. Entries are added but never removed, so a view model created for
        /// an item lasts as long as this object.
        /// </summary>
        private IDictionary<string, IMediaItemViewModel> CachedMediaItems { get; set; }
        
        private IViewModelFactory ViewModelFactory { get; set; }
        private IViewFactory ViewFactory { get; set; }
        
        private ICommunity Community { get; set; }
        
        #endregion

        #region Constructur
        
        public CommunityPlaceholderViewModel(ICommunity community, IList<IMediaItem> mediaItems, IViewFactory viewFactory, IViewModelFactory viewModelFactory)
        {
            Community = community;
            ViewModelFactory = viewModelFactory;
            ViewFactory = viewFactory;
            CachedMediaItems = new Dictionary<string, IMediaItemViewModel>();

            // The list is kept by reference and re-read on each MediaItems get, so changes the
            // caller makes to it appear on the next read.
            _mediaItems = mediaItems;
        }
        #endregion

        #region Public Property

        public IPropertyViewModel PropertyViewModel
        {
            get { 
                    return _propertyViewModel; 
                }
            private set
            {
                _propertyViewModel = value; 
                OnPropertyChanged("PropertyViewModel");
            }
        }

        public ObservableCollection<IMediaItemViewModel> MediaItems
        {
            get
            {
                // A new collection is built on every read, so changes to a returned collection do
                // not affect later reads; only the item view models are shared through the cache.
                ObservableCollection<IMediaItemViewModel> observableMediaItems = new ObservableCollection<IMediaItemViewModel>();
                // první odfiltruj neuspěšné položky
                foreach(var item in _mediaItems)
                {
                    if(item.Result != Core.Model.Data.ResultType.UploadActive)
                        continue;
                    
                    // pokud už máme něco ve vyrovnávací paměti, tak vrátit to místo vytváření nové položky
                    if(!CachedMediaItems.ContainsKey(item.Id))
                    {
                        CachedMediaItems[item.Id] = ViewModelFactory.CreateMediaItemViewModel(item);
                    }
                    // An id that occurs twice among active items adds the same cached view model
                    // twice.
                    observableMediaItems.Add(CachedMediaItems[item.Id]);
                }
                return observableMediaItems;
            }
        }

        public UserControl PropertiesControl
        {
            get
            {
                // The factory builds a new control on every read, so the panel's state is carried
                // in PropertyViewModel rather than in any one control.
                UserControl ctrl = ViewFactory.CreatePropertyView(Community.Id);
                
                if (PropertyViewModel != null)
                {
                    // Once a view model is stored, every later control is bound to it in place of
                    // its own DataContext, so all of them share one property view model.
                    ctrl.DataContext = PropertyViewModel;
                    return ctrl;
                }

                // On the first read, the control's own DataContext is adopted if it implements
                // IPropertyViewModel. If it does not, nothing is stored, and the next read tries
                // again with the new control.
                if (ctrl.DataContext != null && ctrl.DataContext is IPropertyViewModel)
                {
                    PropertyViewModel = ctrl.DataContext as IPropertyViewModel;
                }

                return ctrl;
            }
        }
        
        public string CommunityName
        {
            get { return Community.FriendlyName; }
        }

        public Cursor Cursor
        {
           get
            {
                return _cursor;
            }
            set
            {
                if (_cursor == value)
                    return;
                _cursor = value;

                OnPropertyChanged("Cursor");
            }
        }

        public string CurrentUser
        {
            get
            {
                // While no value is cached, every read queues another lookup and returns an empty
                // string. An empty user name caches string.Empty, which is not null, so lookups
                // stop once the first one completes.
                if (_currentUser == null)
                {
                    //Do it in another thread, as it takes some time
                    ThreadPool.QueueUserWorkItem(x =>
                    {
                        var username = Community.AuthenticationManager.AuthenticatedAs;
                        if (string.IsNullOrEmpty(username))
                        {
                            _currentUser = string.Empty;
                        }
                        else
                        {
                            // For the user name user1, this gives the logged-on text from the
                            // resource, a space, then user1.
                            _currentUser = string.Format("{0} {1}", Strings.IDS_COMMON_USERCURRENTLYLOGGEDON, username);
                            
                        }
                        MainThread.BeginInvoke(DispatcherPriority.Normal, new Action(()=>
                        {   
                            // The notification makes bindings read the property again, and that
                            // read returns the cached text.
                            OnPropertyChanged("CurrentUser");
                        }));
                    });
                    return "";
                }
                return _currentUser;
            }
        }
        
        public string TermsOfUse
        {
            // The community name and the terms-of-service address are format arguments 0 and 1 of
            // the resource text.
            get { return string.Format(Strings.IDS_TERMSOFUSE_TEXT, Community.FriendlyName, Community.TermsOfService.ToString());}
        }
        
        public ICommand ChangeUserCommand
        {
            get
            {
                if (_changeUserCommand == null)
                {
                    _changeUserCommand = new RelayCommand(DoLogout);
                }
                return _changeUserCommand;
            }
        }

        public ICommand TermsOfUseCommand
        {
            get
            {
                if(_termsOfUseCommand == null)
                {
                    _termsOfUseCommand = new RelayCommand(param =>
                    {
                        Process.Start(Community.TermsOfService.ToString());
                    });
                }
                return _termsOfUseCommand;
            }
        }
        
        #endregion

        #region Private Methods
        /// <summary>
        /// didLogoutCommand must be an ICommand. It is executed with the community id after sign-out succeeds.
        /// ApplicationException shows the sign-out failure message. Any other exception is reported
        /// on the main thread.
        /// </summary>
        private void DoLogout(object didLogoutCommand)
        {
            Cursor = Cursors.Wait;
            ThreadPool.QueueUserWorkItem(x =>
            {
                try
                {
                    Community.AuthenticationManager.CloseAuthentication();
                    // Sign-out finishes on the worker thread before this runs. The cursor reset
                    // and the caller's command, run with the community id, then both happen on the
                    // UI thread.
                    MainThread.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                                                                              {
                                                                                  Cursor = Cursors.Arrow;
                                                                                  (didLogoutCommand as ICommand).Execute(Community.Id);
                                                                              }));
                }
                catch (ApplicationException )
                {
                    MainThread.BeginInvoke(DispatcherPriority.Normal, new Action(()=>
                    {
                        Cursor = Cursors.Arrow;
                        HandleError(Strings.IDS_AUTHENTICATION_LOGOUT_FAILED, null, true);
                    }));
                    
                }
                catch (Exception exp)
                {
                    MainThread.BeginInvoke(DispatcherPriority.Normal, new Action(()=>
                    {
                        Cursor = Cursors.Arrow;
                        HandleError(Strings.IDS_ERROR, exp, false);
                    }));
                }
            });
        }
        #endregion 

    }
}
