/*
 * Contract for building the export's view models. Each Create method takes what its view model
 * needs, such as a community, the media items, the web export proxy or the web update manager, and
 * returns that view model's interface. Callers set GeneralErrorHandler on the factory itself
 * rather than passing a handler to each Create method.
 */
using System;
using System.Collections.Generic;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.WebCommunity.Core.ViewModel.Interfaces;
using MITETOR.WebCommunity.Export.Model.Interfaces;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    /// <summary>
    /// Builds the export's view models, each with the general error handler.
    /// </summary>
    public interface IViewModelFactory
    {
        /// <summary>
        /// Settable, so it can be assigned after the factory is built; it takes a string, an
        /// Exception and a bool.
        /// </summary>
        Action<string, Exception, bool> GeneralErrorHandler { get; set; }

        IMainExportViewModel CreateMainExportViewModel(IWebExportProxy webExportProxy, IMediaItemSource itemSource, IMediaItemValidator mediaItemValidator, bool hideUploadWindowWhenOpened);
        IMediaItemViewModel CreateMediaItemViewModel(IMediaItem mediaItem);
        IProviderViewModel CreateProviderViewModel(ICommunity community);
        IDetailsViewModel CreateDetailsViewModel(IList<IMediaItem> mediaItems, string message);
        IUploadViewModel CreateUploadViewModel(IWebExportProxy webExportProxy, IList<IMediaItem> mediaItems);
        /// <summary>
        /// Unlike CreateUploadViewModel, this also takes the general upload properties, the same
        /// dictionary type that IUploadViewModel.GeneralProperties holds.
        /// </summary>
        IUploadWindowViewModel CreateUploadWindowViewModel(IWebExportProxy webExportProxy, IList<IMediaItem> mediaItems, IDictionary<UploadProperty, string> generalProperties);
        ILoginViewModel CreateLoginViewModel(ICommunity community);
        IAuthorizationViewModel CreateAuthorizationViewModel(ICommunity community);
        IWebViewModel CreateWebViewModel(string title, Uri webAddress, string AccessTokenParameterName);
        IUpdateViewModel CreateUpdateViewModel(IWebUpdateManager webUpdateManager);
        ICommunityPlaceholderViewModel CreateCommunityPlaceholderViewModel(ICommunity community, IList<IMediaItem> mediaItems);
        ILoadingViewModel CreateLoadingViewModel(string message);
        /// <summary>
        /// Takes the community name as a plain string, the value
        /// IUploadFinishedViewModel.CommunityName exposes and lets callers set.
        /// </summary>
        IUploadFinishedViewModel CreateUploadFinishedViewModel(string communityName, IList<IMediaItem> mediaItems);
        IFormatNotSupportedViewModel CreateFormatNotSupportedViewModel(string title, MediaType mediaType);
    }
}
