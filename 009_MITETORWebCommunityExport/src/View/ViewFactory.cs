/*
 * Creates the export module's WPF windows and user controls, each with the given view model set as
 * its DataContext. Each window-creating method also stores the new window in a matching read-only
 * property, so the most recent window of each kind stays reachable. User controls are returned
 * without being kept. Property panels differ from the rest: they come from per-community creator
 * delegates supplied at construction and are looked up by community id.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using MITETOR.Utils.Client.Interface;
using MITETOR.WebCommunity.Core.View;
using MITETOR.WebCommunity.Core.ViewModel.Interfaces;
using MITETOR.WebCommunity.Export.View.Interfaces;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;

namespace MITETOR.WebCommunity.Export.View
{
    public class ViewFactory : IViewFactory
    {
        /// <summary>
        /// Maps a community id to a delegate that builds that community's property panel. The
        /// dictionary reference passed in is stored, so entries added to it later are also found.
        /// </summary>
        private IDictionary<string, Func<UserControl>> CommunityPropertyViewsCreator { get; set; }

        public ViewFactory(IDictionary<string, Func<UserControl>> communityPropertyViewsCreators)
        {
            CommunityPropertyViewsCreator = communityPropertyViewsCreators;
        }

        public IWindow CreateMainExportView(IMainExportViewModel viewModel)
        {
            // The new window replaces whatever MainExportView held before; only the most recent
            // window of this kind is kept.
            MainExportView = new MainExportView()
            {
                DataContext = viewModel,
            };

            return MainExportView;
        }

        public IWindow CreateDetailsView(IDetailsViewModel viewModel)
        {
            DetailsView = new DetailsView()
            {
                DataContext = viewModel,
            };

            return DetailsView;
        }

        public IWindow CreateWebView(IWebViewModel viewModel)
        {
            WebView = new WebView {
                DataContext = viewModel,
            };
            return WebView;
        }

        public IWindow CreateUpdateView(IUpdateViewModel viewModel)
        {
            UpdateView = new UpdateView()
            {
                DataContext = viewModel,
            };

            return UpdateView;
        }

        public IWindow CreateUploadWindowView(IUploadWindowViewModel viewModel)
        {
            UploadWindowView = new UploadWindowView()
            {
                DataContext = viewModel,
            };

            return UploadWindowView;
        }

        /// <summary>
        /// Unlike the window methods, user controls are not stored, so each call gives an
        /// independent instance.
        /// </summary>
        public UserControl CreateAuthorizationView(IAuthorizationViewModel viewModel)
        {
            return new AuthorizationView()
            {
                DataContext = viewModel,
            };
        }

        public UserControl CreateLoginView(ILoginViewModel viewModel)
        {
            return new LoginView()
            {
                DataContext = viewModel,
            };
        }

        public UserControl CreateCommunityPlaceholderView(ICommunityPlaceholderViewModel viewModel)
        {
            return new CommunityPlaceholderView()
            {
                DataContext = viewModel,
            };
        }

        public UserControl CreatePropertyView(string communityId)
        {
            // Each call invokes the creator again, so a fresh control is returned every time. An
            // id with no entry makes the dictionary indexer throw KeyNotFoundException.
            return CommunityPropertyViewsCreator[communityId]();
        }

        public UserControl CreateLoadingView(ILoadingViewModel viewModel)
        {
            return new LoadingView()
            {
                DataContext = viewModel,
            };
        }

        public UserControl CreateUploadView(IUploadViewModel viewModel)
        {
            return new UploadView()
            {
                DataContext = viewModel,
            };
        }

        public UserControl CreateUploadFinishedView(IUploadFinishedViewModel viewModel)
        {
            return new UploadFinishedView()
            {
                DataContext = viewModel,
            };
        }

        public UserControl CreateFormatNotSupportedView(IFormatNotSupportedViewModel viewModel)
        {
            return new FormatNotSupportedView()
            {
                DataContext = viewModel,
            };
        }

        /// <summary>
        /// Set only by CreateMainExportView; it is null until that method has run once.
        /// </summary>
        public IWindow MainExportView
        {
            get;
            private set;
        }


        public IWindow UpdateView
        {
            get;
            private set;
        }

        public IWindow UploadWindowView { get; private set; }

        public IWindow DetailsView
        {
            get;
            private set;
        }


        public IWindow WebView
        {
            get;
            private set;
        }

    }

}
