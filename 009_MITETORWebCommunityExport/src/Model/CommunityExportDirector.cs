/*
 * Drives the export dialog through the BaseDirector pattern. The view model is built from a list
 * of media items passed through the three-argument ComposeView, and the main window comes from the
 * view factory. Close, hide and activate requests go to each of the factory's three windows
 * (update, main export and upload), but only to those that exist and are open. After the dialog,
 * RetrieveResults turns the stored items into transfer results. Errors from the view models come
 * back through an error handler that shows a message box over the frontmost export window, or is
 * passed on silently.
 */
using MITETOR.Utils.Client.Abstract;
using MITETOR.Utils.Client.Interface;
using MITETOR.Utils.Client.NotificationCenter;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Export.Interop;
using MITETOR.WebCommunity.Export.Interop.CoClasses;
using MITETOR.WebCommunity.Export.Interop.Interfaces;
using MITETOR.WebCommunity.Export.Model.Interfaces;
using MITETOR.WebCommunity.Export.Model.Web;
using MITETOR.WebCommunity.Export.View.Interfaces;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;
using MITETOR.WebCommunity.Export.Interop.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;


namespace MITETOR.WebCommunity.Export.Model
{
    public class CommunityExportDirector : BaseDirector<IWindow, IMainExportViewModel>, ICommunityExportDirector
    {
        /// <summary>
        /// Identity under which this director registers with the notification center.
        /// </summary>
        private static readonly string OBSERVER_ID = "MITETOR.WebCommunity.Export.CommunityExportDirector";

        private INotificationCenter _notificationCenter;
        private ICommunityProvider _communityProvider;
        private IViewModelFactory _viewModelFactory;
        private IViewFactory _viewFactory;
        private IWebUploadManager _webUploadManager;

        /// <summary>
        /// Set to false at construction and again whenever a DialogDidClose notification arrives.
        /// </summary>
        private bool _dialogIsOpen;

        /// <summary>
        /// Returns a new delegate on each read. Visible errors show only the message, in a box
        /// owned by the window FindActiveWindow picks, or with no owner if it finds none;
        /// non-visible errors go to HandleSilentException together with the exception.
        /// </summary>
        private Action<string, Exception, bool> GeneralErrorHandler
        {
            get
            {
                return (msg, ex, visible) =>
                {
                    if (visible)
                    {
                        Window window = FindActiveWindow();
                        if (window != null)
                        {
                            Core.View.UXMessageBox.Show(window, msg);
                        }
                        else
                        {
                            Core.View.UXMessageBox.Show(msg);
                        }
                    }
                    else
                    {
                        HandleSilentException(msg, ex);
                    }
                };
            }
        }

        private List<IMediaItem> MediaItems
        {
            get;
            set;
        }

        /// <summary>
        /// The error handler is handed to the view model factory at construction, so view models
        /// created later report errors through this director.
        /// </summary>
        public CommunityExportDirector(IWebUploadManager webUploadManager, ICommunityProvider communityProvider
                                        , IViewModelFactory viewModelFactory, IViewFactory viewFactory
											, INotificationCenter notificationCenter)
        {
            _webUploadManager = webUploadManager;
            _communityProvider = communityProvider;
            _viewModelFactory = viewModelFactory;
            _viewFactory = viewFactory;

            _dialogIsOpen = false;

            // Assigning the center also registers the DialogDidClose observer.
            NotificationCenter = notificationCenter;

            _viewModelFactory.GeneralErrorHandler = this.GeneralErrorHandler;
        }
        /// <summary>
        /// Removes this director's registrations from the center when it is finalized.
        /// </summary>
        ~CommunityExportDirector()
        {
            NotificationCenter.StopObserving(this);
        }

        public INotificationCenter NotificationCenter
        {
            get
            {
                return MITETOR.Utils.Client.NotificationCenter.NotificationCenter.SafeGet(_notificationCenter);
            }
            set
            {
                MITETOR.Utils.Client.NotificationCenter.NotificationCenter.SafeSet(ref _notificationCenter, value);
                RegisterAsObserver();
            }
        }

        public string ObserverId
        {
            get { return OBSERVER_ID; }
        }

        private void RegisterAsObserver()
        {
            NotificationCenter.Observe(this, Notifications.DialogDidClose, null,
                (string name, INotifier sender, IDictionary<string, object> data) =>
                {
                    _dialogIsOpen = false;
                }
            );
        }

        protected override void PerformCleanup()
        {
            ;
        }

        /// <summary>
        /// The two-argument form cannot supply the media items the view model needs, so callers
        /// must use the three-argument overload instead.
        /// </summary>
        public override void ComposeView(bool showModal, Window owner)
        {
            throw new NotSupportedException("Please call ComposeView(bool, Window, IList<IMediaItem>)");
        }

        protected override IWindow CreateView(IMainExportViewModel viewModel)
        {
            return _viewFactory.CreateMainExportView(viewModel);
        }

        /// <summary>
        /// Exactly one argument is required, otherwise ArgumentException is thrown; if that
        /// argument is null or not an IList&lt;IMediaItem&gt;, ArgumentNullException is thrown. The
        /// copy stored in MediaItems is what RetrieveResults reads later.
        /// </summary>
        protected override IMainExportViewModel CreateViewModel(params object[] args)
        {
            if (args.Count() != 1) throw new ArgumentException();

            IList<IMediaItem> mediaItems = args[0] as IList<IMediaItem>;
            if (mediaItems == null) throw new ArgumentNullException("mediaItems", "The MediaItem list can't be null");
            MediaItems = mediaItems.ToList();

            IWebExportProxy webExportProxy = new WebExportProxy(_communityProvider.GetCommunitiesForUpload(), _webUploadManager);

            IMediaItemCollection<IMediaItem> mediaItemCollection = new Core.Model.MediaItemCollection(MediaItems);

            IMediaItemValidator mediaItemValidator = new MediaItemValidator();

            // An empty community list is reported with the no-internet-connection message, and
            // WebException is thrown so no view model is created.
            if(webExportProxy.Communities.Count() == 0)
            {
                System.Windows.MessageBox.Show(StringResources.Strings.IDS_ERROR_NOINTERNETCONNECTION);
                throw new WebException();
            }

            return _viewModelFactory.CreateMainExportViewModel(webExportProxy, mediaItemCollection, mediaItemValidator, true);
        }

        /// <summary>
        /// Wraps the list as the single argument that CreateViewModel requires.
        /// </summary>
        public void ComposeView(bool showModal, Window owner, IList<IMediaItem> mediaItems)
        {
            base.ComposeView(showModal, owner, new object[] { mediaItems });
        }

        /// <summary>
        /// Returns an empty list if no view model has been built yet. For example, an item whose
        /// Result is FinishedTransfer yields successful = true with the text "FinishedTransfer";
        /// any other Result yields false along with its enum name.
        /// </summary>
        public IList<ITransferResultItem> RetrieveResults()
        {
            if (MediaItems == null) return new List<ITransferResultItem>();

            return MediaItems.Select<IMediaItem, ITransferResultItem>((IMediaItem item) =>
                                                                                                        {
                                                                                                            bool successful = item.Result == Core.Model.Data.ResultType.FinishedTransfer;
                                                                                                            return new TransferResultItem(item.URI, successful, item.Result.ToString());
                                                                                                        }).ToList();
        }

        /// <summary>
        /// Each of the three windows is closed only if it exists and is open; missing or already
        /// closed windows are skipped.
        /// </summary>
        public override void CloseView()
        {
            Func<IWindow, object> closeView = (view) =>
            {
                view.Close();
                return null;
            };

            this.TellViewToPerformFunction<object>(_viewFactory.UpdateView, closeView, null);
            this.TellViewToPerformFunction<object>(_viewFactory.MainExportView, closeView, null);
            this.TellViewToPerformFunction<object>(_viewFactory.UploadWindowView, closeView, null);

            // Cleared even when the user already closed the windows, so a later ComposeView can
            // build a fresh view.
            View = null;
        }

        /// <summary>
        /// Hides whichever of the three windows exist and are open.
        /// </summary>
        public override void HideView()
        {
            Func<IWindow, object> hideView = (view) =>
            {
                view.Hide();
                return null;
            };

            this.TellViewToPerformFunction<object>(_viewFactory.UpdateView, hideView, null);
            this.TellViewToPerformFunction<object>(_viewFactory.MainExportView, hideView, null);
            this.TellViewToPerformFunction<object>(_viewFactory.UploadWindowView, hideView, null);
        }

        /// <summary>
        /// The &amp;= operator evaluates its right side every time, so all three windows are shown
        /// and activated even after one fails. A missing or closed window counts as success through
        /// the fallback value true, so the result is false only if an open window's Activate
        /// returned false.
        /// </summary>
        public override bool ActivateView()
        {
            Func<IWindow, bool> activateView = (view) =>
            {
                view.Show();
                return view.Activate();
            };

            bool allOK = true;

            allOK &= this.TellViewToPerformFunction<bool>(_viewFactory.UpdateView, activateView, true);
            allOK &= this.TellViewToPerformFunction<bool>(_viewFactory.MainExportView, activateView, true);
            allOK &= this.TellViewToPerformFunction<bool>(_viewFactory.UploadWindowView, activateView, true);

            return allOK;
        }

        /// <summary>
        /// Picks the owner in priority order: upload window, then main export view, then update
        /// view. The first non-null view is returned without checking whether it is open.
        /// </summary>
        private Window FindActiveWindow()
        {
            if (_viewFactory.UploadWindowView != null)
                return _viewFactory.UploadWindowView as Window;

            if (_viewFactory.MainExportView != null)
                return _viewFactory.MainExportView as Window;

            if (_viewFactory.UpdateView != null)
                return _viewFactory.UpdateView as Window;

            return null;
        }

        /// <summary>
        /// Runs func only on a view that is non-null and open; otherwise returns fallbackReturn
        /// without touching the view.
        /// </summary>
        private T TellViewToPerformFunction<T>(IWindow view, Func<IWindow, T> func, T fallbackReturn)
        {
            if (view != null && view.IsOpen)
                return func(view);

            return fallbackReturn;
        }

        private void HandleSilentException(string msg, Exception ex)
        {
        }
    }
}
