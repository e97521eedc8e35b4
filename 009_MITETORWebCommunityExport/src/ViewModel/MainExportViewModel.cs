/*
 * Drives the main export dialog: it lists the communities as providers, tracks the selected one
 * and swaps the central UserControl between a loading view, a format-not-supported view, a login
 * or authorization view and a per-community property placeholder. Setting SelectedProvider makes
 * that community current on the proxy and calls UpdateMainControl. That method shows the loading
 * view at once, then on a thread-pool thread revalidates the media items and checks
 * authentication, and sends the chosen view back to the main thread. Authentication results and
 * placeholder view models are cached by community id. The upload command reads the cached
 * placeholder's properties and opens the upload window.
 */
using MITETOR.Utils.Client.Abstract;
using MITETOR.Utils.Client.Interface;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;
using MITETOR.Utils.Client.Tools;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Export.Model;
using MITETOR.WebCommunity.Export.Model.Interfaces;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MITETOR.StringResources;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.WebCommunity.Export.View.Interfaces;

namespace MITETOR.WebCommunity.Export.ViewModel
{
	public class MainExportViewModel : ViewModelBase, IMainExportViewModel
	{
        /// <summary>
        /// Read only by OpenUploadWindow, which hides the upload window right after showing it when
        /// this is true.
        /// </summary>
        public bool HideUploadWindowWhenOpened { get; set; }

		/// <summary>
		/// Placeholder view models by community id, so switching back to a community reuses the
		/// properties already entered there. An entry is removed on logout.
		/// </summary>
		private IDictionary<string, ICommunityPlaceholderViewModel> CachedCommunityPlaceholders { get; set; }
		/// <summary>
		/// Login state by community id. Every community gets false when Providers is first built,
		/// and an entry becomes true on login or once the authentication manager reports
		/// authenticated.
		/// </summary>
		private IDictionary<string, bool> CachedAuthenticationStatus { get; set; }

		private ObservableCollection<IProviderViewModel> _providers;
		/// <summary>
		/// True once the view has loaded and false once the upload window opens, so closing the
		/// dialog posts DialogDidClose only if no upload was started.
		/// </summary>
		private bool _stillMainWindow;
		private bool _isUploadEnabled;
		private int _selectedProvider;
		/// <summary>
		/// Community id captured when the latest UpdateMainControl began. The MainControl setter
		/// compares it with the proxy's current community.
		/// </summary>
		private string _communityIdInView;
		private Cursor _cursor;
		private UserControl _mainControl;
		/// <summary>
		/// Set by ShowCommunityPlaceholderView. While it is true, IsUploadEnabled reads false
		/// whatever its backing field holds.
		/// </summary>
		private bool _mediaListIsEmpty;
		private ICommand _closeCommand;
		private ICommand _uploadCommand;
		private ICommand _showDetailsCommand;
		private ICommand _didLoginCommand;
		private ICommand _didLogoutCommand;

		private IViewFactory ViewFactory { get; set; }
		private IViewModelFactory ViewModelFactory { get; set; }
		private IWebExportProxy WebExportProxy { get; set; }
		private IMediaItemSource MediaItemSource { get; set; }
        private IMediaItemValidator MediaItemValidator { get; set; }

		public MainExportViewModel (IWebExportProxy webExportProxy, IMediaItemSource mediaItemSource, IMediaItemValidator mediaItemValidator, IViewModelFactory viewModelFactory, IViewFactory viewFactory)
		{
			WebExportProxy = webExportProxy;
			MediaItemSource = mediaItemSource;
            MediaItemValidator = mediaItemValidator;
			ViewModelFactory = viewModelFactory;
			ViewFactory = viewFactory;
            HideUploadWindowWhenOpened = false;
			_mediaListIsEmpty = false;
			CachedAuthenticationStatus = new Dictionary<string, bool>();
			CachedCommunityPlaceholders = new Dictionary<string, ICommunityPlaceholderViewModel>();
		}

		#region ViewModelBase

		public INotificationCenter NotificationCenter { get; set; }
		public string NotifierId => "MITETOR.WebCommunity.Export.MainExportViewModel";

        public override void ViewDidLoad ()
		{
			base.ViewDidLoad();
			// Assigning the index runs the setter, which makes the first community current and
			// builds its view.
			SelectedProvider = 0;	// Force load of first (ideal) community
			_stillMainWindow = true;
		}

		public override void ViewDidClose ()
		{
			// NotificationCenter has to be assigned before the view closes while this flag is set,
			// since it is used without a check.
			if (_stillMainWindow) {
				NotificationCenter.Post(this, Notifications.DialogDidClose, null, true);
			}
		}

		#endregion

		#region IMainExportViewModel

		public ObservableCollection<IProviderViewModel> Providers
		{
			get {
				// Built once from the proxy's communities, and each community also gets an
				// unauthenticated entry in CachedAuthenticationStatus.
				if (_providers == null) {
					_providers = new ObservableCollection<IProviderViewModel>();
					IList<ICommunity> communities = WebExportProxy.Communities;
					foreach (var community in communities) {
						_providers.Add(ViewModelFactory.CreateProviderViewModel(community));
						CachedAuthenticationStatus[community.Id] = false;
					}
				}                
				return _providers;
			}
		}

		public UserControl MainControl 
		{
			get { 
                return _mainControl;
            }
			private set { 
				// Ignores a view built for a community that is no longer current, for example when
				// the user switched providers while the worker was validating, so a late result
				// can't replace the newer view.
				if (_communityIdInView != WebExportProxy.CurrentCommunity.Id)
					return;

				_mainControl = value;
				OnPropertyChanged(nameof(MainControl));
			}
		}

		public string CommunityName
		{
			get { 
                return WebExportProxy.CurrentCommunity.FriendlyName;
            }
		}

		public int SelectedProvider
		{
			get { 
                return _selectedProvider;
			}
			set { 
                // There is no equality check, so every assignment, even of the same index, makes
                // the community current again and rebuilds the view.
                _selectedProvider = value;
				// With no communities, only the index is stored and the view is still rebuilt.
				if (Providers.Count > 0) {
					WebExportProxy.SetAsCurrentCommunity(Providers[value].Id);
				}
				OnPropertyChanged(nameof(SelectedProvider));
				OnPropertyChanged(nameof(DetailsVisibility));
                UpdateMainControl();
			}
		}

		public Cursor Cursor
		{
			get { 
                return _cursor;
            }
			set { 
                if (_cursor == value)
					return;

				_cursor = value;
				OnPropertyChanged(nameof(Cursor));
			}
		}

        public Visibility DetailsVisibility
        {
            get
            {
                // Each read revalidates all items. The details link shows when validation rejected
                // at least one item: for example, 5 items with 3 Ready gives Visible.
                if (MediaItemSource.GetMediaItems().Count > GetFilteredMediaItems().Count)
                {
                    return Visibility.Visible;
                }
                
                return Visibility.Hidden;
            }
        }

        public bool IsUploadEnabled
		{
			get { 
                if (_mediaListIsEmpty) return false;
				return _isUploadEnabled;
			}
			set { 
                if (_isUploadEnabled == value)
					return;
				
				_isUploadEnabled = value;
				OnPropertyChanged(nameof(IsUploadEnabled));
			}
		}

		#region Commands

		public ICommand CloseCommand
		{
			get { 
                if (_closeCommand == null) {
					// The command parameter is expected to be the dialog window.
					_closeCommand = new RelayCommand(param =>
					{
						(param as IWindow).Close();
					});
				}
				return _closeCommand;
			}
		}

		public ICommand UploadCommand
		{
			get { 
                if (_uploadCommand == null) {
					_uploadCommand = new RelayCommand(param =>
					{
						// The authentication check and the collection of items and properties run
						// off the UI thread, and both outcomes return to the main thread.
						ThreadPool.QueueUserWorkItem(x =>
						{
							if (WebExportProxy.CurrentCommunity.AuthenticationManager.IsAuthenticated) {
								var mediaItems = GetFilteredMediaItems();
								// Null when no placeholder is cached for the current community or
								// it has no property view model yet, and the upload window then
								// receives null.
								var properties = ObtainPropertiesDictionary();
								MainThread.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
									// Opening the upload window first clears _stillMainWindow, so
									// the dialog close that follows does not post DialogDidClose.
									OpenUploadWindow(mediaItems, properties);
									(param as IWindow).Close();
								}));
							} else {
								MainThread.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
									HandleError(Strings.IDS_AUTHENTICATION_LOGOIN_FAILED, null, true);
									// Logging out clears the community's cached status and
									// placeholder and rebuilds the view, which then shows the
									// login or authorization view.
									DidLogoutCommand.Execute(WebExportProxy.CurrentCommunity.Id);
								}));
							}
						});

                        // Runs on the UI thread right after the work is queued, so the wait cursor
                        // and loading view show while the worker checks authentication.
                        Cursor = Cursors.Wait;
						ShowLoadingView();
					});
				}
				return _uploadCommand;
			}
		}

		public ICommand ShowDetailsCommand
        {
            get { 
                if (_showDetailsCommand == null)
                {
                    _showDetailsCommand = new RelayCommand(param =>
                    {
                        // Takes every item the last validation did not mark Ready. No revalidation
                        // happens here, so it relies on the Result values left by
                        // GetFilteredMediaItems.
                        var mediaItems = MediaItemSource.GetMediaItems(item => item.Result != ResultType.Ready);
                        var title = string.Format("The following files can't be uploaded to {0}",WebExportProxy.CurrentCommunity.FriendlyName);
                        var detailsViewModel = ViewModelFactory.CreateDetailsViewModel(mediaItems, title);
                        var window = ViewFactory.CreateDetailsView(detailsViewModel);
                        // The details window is owned by the main export view and shown modally,
                        // so this call blocks until it closes.
                        window.Owner = ViewFactory.MainExportView;
                        window.ShowDialog();
                    });
                }
                return _showDetailsCommand;
            }
        }

		public ICommand DidLoginCommand
		{
			get { 
                if (_didLoginCommand == null) {
					_didLoginCommand = new RelayCommand(param =>
					{
						// The parameter is the community id, and a null, empty or non-string value
						// is ignored.
						var communityId = param as string;

						if (string.IsNullOrEmpty(communityId))
							return;
						
						CachedAuthenticationStatus[communityId] = true;

						// Only the community in view needs a rebuild. Other communities pick up
						// the cached status when they are selected.
						if (communityId == WebExportProxy.CurrentCommunity.Id) {
							UpdateMainControl();
						}
					});
				}
				return _didLoginCommand;
			}
		}

		public ICommand DidLogoutCommand
		{
			get { 
                if (_didLogoutCommand == null) {
					_didLogoutCommand = new RelayCommand(param =>
					{
						var communityId = param as string;
						
						if (string.IsNullOrEmpty(communityId))
							return;

						CachedAuthenticationStatus[communityId] = false;
						// Removing the placeholder discards its entered properties, so after the
						// next login a new placeholder is created and bound.
						CachedCommunityPlaceholders.Remove(communityId);

						if (communityId == WebExportProxy.CurrentCommunity.Id) {
							UpdateMainControl();
						}
					});
				}
				return _didLogoutCommand;
			}
		}

		#endregion

		#endregion

		#region Private methods

		private void UpdateMainControl ()
		{
            // Set cursor as "Busy"
            Cursor = Cursors.Wait;
            
            // Cache the community ID, as it may change during MediaItem validation
			var communityId = WebExportProxy.CurrentCommunity.Id;

			// Validation and the authentication check can block, so they run on a worker. Each
			// branch records communityId as in view and sets MainControl on the main thread, where
			// the setter rejects a community that is no longer current.
			ThreadPool.QueueUserWorkItem(x =>
			{
                // Checked first, so with no uploadable items the format view shows even when the
                // user is not logged in.
                if (GetFilteredMediaItems().Count == 0)
				{
					MainThread.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
						_communityIdInView = communityId;
						ShowFormatNotSupportedView();
					}));
                }
				else if (!IsCurrentProviderAuthenticated())
				{
					MainThread.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
						_communityIdInView = communityId;
						ShowAuthenticationView();
					}));
                }
                else
                {
					MainThread.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
						_communityIdInView = communityId;
						ShowCommunityPlaceholderView();
					}));
				}

                // Set cursor as "Ready"
                MainThread.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
					Cursor = Cursors.Arrow;
				}));
			});

            ShowLoadingView();
        }

        private void ShowLoadingView()
        {
            var viewModel = ViewModelFactory.CreateLoadingViewModel(Strings.IDS_COMMON_LOADING);
            // Writes the field directly, bypassing the community check in the MainControl setter,
            // so the loading view always replaces whatever was shown before the worker's result
            // arrives.
            _mainControl = ViewFactory.CreateLoadingView(viewModel);
            OnPropertyChanged(nameof(MainControl));
        }

		private void OpenUploadWindow (IList<IMediaItem> mediaItems, IDictionary<UploadProperty, string> properties)
		{
			_stillMainWindow = false;
			var viewModel = ViewModelFactory.CreateUploadWindowViewModel(WebExportProxy, mediaItems, properties);
			var window = ViewFactory.CreateUploadWindowView(viewModel);
			window.Show();
            if (HideUploadWindowWhenOpened) window.Hide();
		}

		private void ShowAuthenticationView()
		{
			IsUploadEnabled = false;

			// Password communities get the credentials form, and Token or Any get the
			// authorization view. Any other type leaves MainControl as it was, which is the
			// loading view.
			if (WebExportProxy.CurrentCommunity.AuthenticationManager.AuthenticationType == AuthType.Password)
			{
				var credentialsViewModel = ViewModelFactory.CreateLoginViewModel(WebExportProxy.CurrentCommunity);
				MainControl = ViewFactory.CreateLoginView(credentialsViewModel);
			}
            else if (WebExportProxy.CurrentCommunity.AuthenticationManager.AuthenticationType == AuthType.Token ||
                     WebExportProxy.CurrentCommunity.AuthenticationManager.AuthenticationType == AuthType.Any)
			{
				var generalAuthViewModel = ViewModelFactory.CreateAuthorizationViewModel(WebExportProxy.CurrentCommunity);
				MainControl = ViewFactory.CreateAuthorizationView(generalAuthViewModel);
			}
		}

		private void ShowFormatNotSupportedView()
		{
			IsUploadEnabled = false;

			MediaType mediaType = MediaType.Any;
			var fileName = string.Empty;

            // Reads the first item of the full list, not the filtered one. The file name is shown
            // only when there is exactly one item.
            var mediaItem = MediaItemSource.GetMediaItems()[0];
            if (MediaItemSource.GetMediaItems().Count == 1)
				fileName = mediaItem.Title;
            
			try
			{
                // Items that need transcoding are reported as video regardless of their MIME type.
                if (mediaItem.NeedsTranscoding)
                {
                    mediaType = MediaType.Video;
                }
                else
                {
                    // The part before the slash names the MediaType, parsed ignoring case, so
                    // "video/mp4" gives "video" and then Video. If MimeType is null or no member
                    // matches, the exception is swallowed and MediaType.Any stays.
                    var stringMediaType = mediaItem.MimeType.Split('/')[0];
                    mediaType = (MediaType)Enum.Parse(typeof(MediaType), stringMediaType, true);
                }
			}
            catch (Exception)
            {
                // Ignored
            }

			var viewModel = ViewModelFactory.CreateFormatNotSupportedViewModel(fileName, mediaType);
			MainControl = ViewFactory.CreateFormatNotSupportedView(viewModel);
		}

        private void ShowCommunityPlaceholderView()
        {
            // Revalidates once more, and an empty result blocks upload through _mediaListIsEmpty.
            if (GetFilteredMediaItems().ToList().Count > 0) {
                _mediaListIsEmpty = false;
				IsUploadEnabled = true;
            } else {
                _mediaListIsEmpty = true;
                IsUploadEnabled = false;
            }

            var communityId = WebExportProxy.CurrentCommunity.Id;

			// Created and bound once per community. Later visits reuse the same view model,
			// although a new view is built each time.
			if (!CachedCommunityPlaceholders.ContainsKey(communityId))
			{
                CachedCommunityPlaceholders[communityId] = ViewModelFactory.CreateCommunityPlaceholderViewModel(WebExportProxy.CurrentCommunity, MediaItemSource.GetMediaItems());
                // The binding is attached only when the view model is created, so a reused
                // placeholder never gets duplicate handlers.
                BindUploadEnabledToRequiredProperties(CachedCommunityPlaceholders[communityId]);
            }

			MainControl = ViewFactory.CreateCommunityPlaceholderView(CachedCommunityPlaceholders[communityId]);
            // Sets the initial upload state from the required properties, because the binding
            // reacts only to later changes.
            UpdateUploadEnabledProperty(CachedCommunityPlaceholders[communityId]);
        }

        private void UpdateUploadEnabledProperty(ICommunityPlaceholderViewModel communityPlaceholderViewModel)
        {
            if (communityPlaceholderViewModel == null) return;
            if (communityPlaceholderViewModel.PropertyViewModel == null) return;
            // Either null check returns early and leaves IsUploadEnabled as it was.
            IsUploadEnabled = communityPlaceholderViewModel.PropertyViewModel.AreAllRequiredPropertiesSet;
            
        }

        private void BindUploadEnabledToRequiredProperties(ICommunityPlaceholderViewModel communityPlaceholderViewModel)
        {
            if (communityPlaceholderViewModel == null) return;

            // Waits for the placeholder to publish its PropertyViewModel, then recomputes the
            // upload state and attaches a handler to that model, so each replacement model gets
            // its own handler.
            communityPlaceholderViewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(ICommunityPlaceholderViewModel.PropertyViewModel)) return;
                if ((sender as ICommunityPlaceholderViewModel).PropertyViewModel == null) return;
                UpdateUploadEnabledProperty(sender as ICommunityPlaceholderViewModel);

                (sender as ICommunityPlaceholderViewModel).PropertyViewModel.PropertyChanged += (propertySender, propertyArgs) =>
                {
                    // Any property change on the property view model recomputes the full required
                    // check.
                    IsUploadEnabled = (propertySender as IPropertyViewModel).AreAllRequiredPropertiesSet;
               };
            };
        }

        private IList<IMediaItem> GetFilteredMediaItems()
		{
			// Force revalidation, as it depends on the current community
            MediaItemValidator.ValidateMediaItems(MediaItemSource.GetMediaItems(), WebExportProxy.CurrentCommunity);

            // Only Ready items are returned. DetailsVisibility and ShowDetailsCommand rely on the
            // Result values this validation leaves on the items.
            return MediaItemSource.GetMediaItems(item => item.Result == ResultType.Ready);
		}

		private bool IsCurrentProviderAuthenticated()
		{
            var communityId = WebExportProxy.CurrentCommunity.Id;
			// A cached true skips the authentication manager. A false or missing entry asks the
			// manager, and only a true answer is cached.
			if (CachedAuthenticationStatus.ContainsKey(communityId) && CachedAuthenticationStatus[communityId])
			{
				return true;
			} 

			if (WebExportProxy.CurrentCommunity.AuthenticationManager.IsAuthenticated)
			{
				CachedAuthenticationStatus[communityId] = true;
				return true;
			}
			return false;
		}

        private IDictionary<UploadProperty, string> ObtainPropertiesDictionary()
        {
            var communityId = WebExportProxy.CurrentCommunity.Id;
            // Null when the current community never reached the placeholder view or its
            // placeholder has no property view model yet.
            if (!CachedCommunityPlaceholders.ContainsKey(communityId)) return null;
            if (CachedCommunityPlaceholders[communityId].PropertyViewModel == null) return null;
            return CachedCommunityPlaceholders[communityId].PropertyViewModel.PropertiesDictionary;
        }

		#endregion
	}
}
