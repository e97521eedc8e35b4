/*
 * Builds and caches the objects behind an export: one director, which drives the views, and one
 * communicator, which exchanges notifications. Both share a single notification center and a
 * single thumbnail provider, created in the constructor. Before building the director, the factory
 * checks for a connection to the services address. If the update manager reports an update, it
 * also shows a modal update dialog. If either step fails, it throws a WebException and caches no
 * director, so a later call tries again. The view factory it builds maps each recognized community
 * id to a function that creates that community's property view.
 */
using System;
using MITETOR.StringResources;
using MITETOR.Utils.Client.Interface;
using MITETOR.Utils.Client.NotificationCenter;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;
using MITETOR.Utils.Client.Tools;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model;
using MITETOR.WebCommunity.Export.Model.Interfaces;
using MITETOR.WebCommunity.Export.ViewModel;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;
using MITETOR.WebCommunity.Export.View;
using MITETOR.WebCommunity.Export.View.Interfaces;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.WebCommunity.Core.Model.IO;
using MITETOR.WebCommunity.Core.View;
using System.Net;
using System.Windows.Controls;

namespace MITETOR.WebCommunity.Export.Model
{
    public class ExportFactory : IExportFactory
    {
        /// <summary>
        /// Cached by CreateDirector only after all checks pass; it stays null until then.
        /// </summary>
        private ICommunityExportDirector _director;
        private readonly ICoreFactory _coreFactory;

        /// <summary>
        /// Passed to both the director's view model factory and the communicator, so both post and
        /// observe through the same center.
        /// </summary>
        private readonly INotificationCenter _notificationCenter;
        private ICommunityExportCommunicator _communicator;

        private readonly IThumbnailProvider _thumbnailProvider;

        private static readonly string ResourcesFile = "/ValbeNix.Core;component/Resources/Export.xaml";
        private readonly IValidator _connectionValidator;

        /// <summary>
        /// The address the connection probe asks: the host's setting MITETOR.WebCommunity.ServicesUri,
        /// else the community services.
        /// </summary>
        private static string ServicesUri
        {
            get { return System.Configuration.ConfigurationManager.AppSettings["MITETOR.WebCommunity.ServicesUri"] ?? "http://services.example"; }
        }

        public ExportFactory(ICoreFactory coreFactory)
        {
            _coreFactory = coreFactory;
            _notificationCenter = new NotificationCenter();

            _thumbnailProvider = new ThumbnailProvider(ResourcesFile);

            // The probe is configured with ServicesUri and the HEAD method; CreateDirector
            // consults it on every attempt to build a director.
            _connectionValidator = new InternetConnectionValidator(ServicesUri, "HEAD", 5000);
        }


        public ICommunityExportDirector CreateDirector()
        {
            if (_director == null)
            {
                // These core objects are requested before the connection check, so they are
                // created even when the check then fails.
                var webCommunityInfoProvider = _coreFactory.CreateWebCommunityInfoProvider();
                var webUploadManager = _coreFactory.CreateWebUploadManager();
                var communityProvider = _coreFactory.CreateCommunityProvider();

                // The user sees the no-connection message first; CommunityExport then turns the
                // exception into a close event.
                if (!_connectionValidator.Validate())
                {
                    UXMessageBox.Show(Strings.IDS_ERROR_NOINTERNETCONNECTION);
                    throw new WebException();
                }

                var updateHandlingSuccess = false;
                try
                {
                    // A WebException while handling updates is reported the same way and rethrown;
                    // a declined or failed update becomes a WebException with a message.
                    updateHandlingSuccess = HandleUpdates();
                }
                catch (WebException)
                {
                    UXMessageBox.Show(Strings.IDS_ERROR_NOINTERNETCONNECTION);
                    throw;
                }

                if (!updateHandlingSuccess)
                    throw new WebException("Required updates weren't performed.");

                var viewFactory = CreateViewFactory(communityProvider, webCommunityInfoProvider);
                var viewModelFactory = new ViewModelFactory(viewFactory, _thumbnailProvider, _notificationCenter);

                _director = new CommunityExportDirector(webUploadManager, communityProvider, viewModelFactory,
                    viewFactory, _notificationCenter);
            }
            return _director;
        }
        

        /// <summary>
        /// Created once. The media item factory passed in is a fresh instance, and WebInstancePool
        /// comes from the core factory.
        /// </summary>
        public ICommunityExportCommunicator CreateCommunicator()
        {
            if (_communicator == null)
            {
                var notificationDataConverter = new NotificationDataConverter();
                _communicator = new CommunityExportCommunicator(_notificationCenter,
                    notificationDataConverter,
                    CreateMediaItemFactory(),
                    _coreFactory.WebInstancePool);
            }
            return _communicator;
        }

        /// <summary>
        /// Not cached: every call returns a new factory with a new file info provider but the
        /// shared thumbnail provider.
        /// </summary>
        public IExportMediaItemFactory CreateMediaItemFactory()
        {
            var mediaFileInfoProvider = new MediaFileInfoProvider();

            return new ExportMediaItemFactory(mediaFileInfoProvider, _thumbnailProvider);
        }
        

        private bool HandleUpdates()
        {
            var updateManager = _coreFactory.CreateWebUpdateManager();
            // No update means success; otherwise the result is whatever the update view model
            // reports after the modal dialog closes.
            if (!updateManager.IsUpdateAvailable) return true;

            // The update dialog's view factory is given no community property map.
            var updateViewFactory = new ViewFactory(null);
            var updateViewModelFactory = new ViewModelFactory(updateViewFactory, _thumbnailProvider, _notificationCenter);
            var updateViewModel = updateViewModelFactory.CreateUpdateViewModel(updateManager);
            var updateView = updateViewFactory.CreateUpdateView(updateViewModel);
            updateView.ShowDialog();
            return updateViewModel.DidUpdate;
        }

        private IViewFactory CreateViewFactory(ICommunityProvider communityProvider,
            IWebCommunityInfoProvider webCommunityInfoProvider)
        {
            // Keys are community ids. Each value creates a fresh property view when called, so no
            // view is built until one is requested, and ids not matched below get no entry.
            var displaySettingsForCommunities = new System.Collections.Generic.Dictionary<string, System.Func<UserControl>>();

            foreach (var community in communityProvider.GetCommunitiesForUpload())
            {
                if (community.Id == "facebook")
                {
                    // These two views get a null DataContext, unlike the others, which receive a
                    // GenericPropertyViewModel.
                    displaySettingsForCommunities[community.Id] = () => new FacebookPropertiesView() { DataContext = null };
                }
                else if (community.Id == "flickr")
                {
                    displaySettingsForCommunities[community.Id] = () => new FlickrPropertiesView() { DataContext = null };
                }
                else if (community.Id == "youtube")
                {
                    // Copying the id into a local makes the lambda capture just the string rather
                    // than the community object.
                    var communityId = community.Id;
                    displaySettingsForCommunities[community.Id] = () =>
                    {
                        var viewModel = new GenericPropertyViewModel(communityId, webCommunityInfoProvider);
                        // Only this community's view model marks the privacy setting as required.
                        viewModel.RequiredProperties.Add(UploadProperty.PrivacySetting);
                        return new YouTubePropertiesView() { DataContext = viewModel };
                    };
                }
                else if (community.Id == "myspace")
                {
                    var communityId = community.Id;
                    displaySettingsForCommunities[community.Id] = () =>
                    {
                        var viewModel = new GenericPropertyViewModel(communityId, webCommunityInfoProvider);
                        return new MySpacePropertiesView() { DataContext = viewModel };
                    };
                }
                else if (community.Id == "mynero")
                {
                    var communityId = community.Id;

                    displaySettingsForCommunities[community.Id] = () =>
                    {
                        var viewModel = new GenericPropertyViewModel(communityId, webCommunityInfoProvider);
                        return new MyEllemexPropertiesView() {DataContext = viewModel};
                    };
                }
                else if (community.Id == "kwick")
                {
                    var communityId = community.Id;

                    displaySettingsForCommunities[community.Id] = () =>
                    {
                        var viewModel = new GenericPropertyViewModel(communityId, webCommunityInfoProvider);
                        return new KwickPropertiesView() { DataContext = viewModel };
                    };
                }
            }

            return new ViewFactory(displaySettingsForCommunities);
        }
    }
}
