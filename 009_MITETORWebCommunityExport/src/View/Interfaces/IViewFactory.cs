/*
 * Windows come back as IWindow and panels as UserControl. Each creation method takes the view
 * model it binds to, except the property panel, which is chosen by community id alone. The five
 * window properties match the five window kinds, and panels have no such property.
 */
using System.Windows.Controls;
using MITETOR.Utils.Client.Interface;
using MITETOR.WebCommunity.Core.ViewModel.Interfaces;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;

namespace MITETOR.WebCommunity.Export.View.Interfaces
{
    /// <summary>
    /// Builds the export's windows and panels for their view models and keeps the last window of
    /// each kind.
    /// </summary>
    public interface IViewFactory
    {
        IWindow CreateMainExportView(IMainExportViewModel viewModel);
        IWindow CreateDetailsView(IDetailsViewModel viewModel);
        IWindow CreateWebView(IWebViewModel viewModel);
        IWindow CreateUpdateView(IUpdateViewModel viewModel);
        IWindow CreateUploadWindowView(IUploadWindowViewModel viewModel);
        UserControl CreateAuthorizationView(IAuthorizationViewModel viewModel);
        UserControl CreateLoginView(ILoginViewModel viewModel);
        UserControl CreateCommunityPlaceholderView(ICommunityPlaceholderViewModel viewModel);
        /// <summary>
        /// Takes only a community id, so the property panel depends on the community rather than on
        /// a passed view model.
        /// </summary>
        UserControl CreatePropertyView(string communityId);
        UserControl CreateLoadingView(ILoadingViewModel viewModel);
        UserControl CreateUploadView(IUploadViewModel viewModel);
        UserControl CreateUploadFinishedView(IUploadFinishedViewModel viewModel);
        UserControl CreateFormatNotSupportedView(IFormatNotSupportedViewModel viewModel);

        /// <summary>
        /// Read-only access to the windows the Create methods made. The factory holds these
        /// references, so callers can find an open window without keeping their own.
        /// </summary>
        IWindow MainExportView { get; }
        IWindow UpdateView { get; }
        IWindow UploadWindowView { get; }
        IWindow DetailsView { get; }
        IWindow WebView { get; }
    }
}
