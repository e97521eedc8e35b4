using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;
using MITETOR.WebCommunity.Export.Model.Interfaces;
using MITETOR.WebCommunity.Export.View.Interfaces;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;
using System.Collections.Generic;
using MITETOR.WebCommunity.Export.Model;
using MITETOR.WebCommunity.Core.ViewModel.Interfaces;
using System;
using MITETOR.Utils.Client.Interface;
using MITETOR.WebCommunity.Core.ViewModel;

namespace MITETOR.WebCommunity.Export.ViewModel
{
    /// <summary>
    /// Fábrica de view models.
    /// </summary>
    public class ViewModelFactory : IViewModelFactory
    {
        /// <summary>
        /// Obtém e define a fábrica de vista do export.
        /// </summary>
        private IViewFactory ViewFactory { get; set; }

        /// <summary>
        /// Obtém e define o centro de notificações a utilizar.
        /// </summary>
        private INotificationCenter NotificationCenter { get; set; }

        /// <summary>
        /// Obtém o proxy de thumbnails
        /// </summary>
        private IThumbnailProvider ThumbnailProvider { get; set; }

        /// <summary>
        /// Inicializa uma nova instância do tipo <see cref="ViewModelFactory"/>.
        /// </summary>
        ///<param name="viewFactory">Fábrica de views.</param>
        ///<param name="thumbnailProvider">Gerador de thumbnails</param>
        ///<param name="notificationCenter">Centro de notificações.</param>
        public ViewModelFactory(IViewFactory viewFactory, IThumbnailProvider thumbnailProvider, INotificationCenter notificationCenter)
        {
            // The dependencies are stored exactly as given, with no null checks. A null only shows
            // up when a factory method first uses it.
            ViewFactory = viewFactory;
            NotificationCenter = notificationCenter;
            ThumbnailProvider = thumbnailProvider;
        }

        /// <summary>
        /// Para definir o error handler para os ViewModels, até ao momento definidos
        /// na versão Export
        /// </summary>
        public Action<string, Exception, bool> GeneralErrorHandler { get; set; }

        /// <summary>
        /// Cria um modelo de vista da janela principal.
        /// </summary>
        /// <param name="webExportProxy">Proxy de export web.</param>
        /// <param name="itemSource">Fonte de items.</param>
        /// <param name="mediaItemValidator">Validador de items.</param>
        /// <param name="hideUploadWindowWhenOpened">Indica se no fim a janela de upload deve fechar-se.</param>
        /// <returns>Modelo de vista da janela principal.</returns>
        public IMainExportViewModel CreateMainExportViewModel(IWebExportProxy webExportProxy, IMediaItemSource itemSource, IMediaItemValidator mediaItemValidator, bool hideUploadWindowWhenOpened)
        {
            // The factory passes itself so that the main model can build its child models through
            // this same factory, and they get the same error handler and notification center. Both
            // properties are set in the initializer, which runs after the constructor, so the
            // constructor cannot yet see them.
            return InjectErrorHandler(new MainExportViewModel(webExportProxy, itemSource, mediaItemValidator, this, ViewFactory)
            {
                NotificationCenter = this.NotificationCenter,
                HideUploadWindowWhenOpened = hideUploadWindowWhenOpened 
            });
        }

        /// <summary>
        /// Cria um modelo de vista do item.
        /// </summary>
        /// <param name="mediaItem">Item a ser representado pelo <see cref="IMediaItemViewModel"/>.</param>
        /// <returns>Modelo de vista do item.</returns>
        public IMediaItemViewModel CreateMediaItemViewModel(IMediaItem mediaItem)
        {
            return InjectErrorHandler(new MediaItemViewModel(mediaItem));
        }

        /// <summary>
        /// Cria um modelo de vista de uma comunidade.
        /// </summary>
        /// <param name="community">Ccomunidade, para gerar o modelo a partir da mesma.</param>
        /// <returns>Modelo de vista de uma comunidade.</returns>
        public IProviderViewModel CreateProviderViewModel(ICommunity community)
        {
            // The community is handed over as given. The handler is attached after construction,
            // so errors raised inside the constructor do not reach it.
            return InjectErrorHandler(new ProviderViewModel(community));
        }

        /// <summary>
        /// Cria um modelo de vista do separador de detalhes.
        /// </summary>
        /// <param name="mediaItems">Items a apresentar no seu detalhe.</param>
        /// <param name="message">Mensagem a apresentar no caso de estar selecionada mais do que uma comunidade.</param>
		/// <returns>Modelo de vista de detalhes.</returns>
        public IDetailsViewModel CreateDetailsViewModel(IList<IMediaItem> mediaItems, string message)
        {
            return InjectErrorHandler(new DetailsViewModel(mediaItems, message));
        }

        /// <summary>
        /// Cria um modelo de vista de envio.
        /// </summary>
        /// <param name="webExportProxy">Proxy web.</param>
        /// <param name="mediaItems">Items a apresentar no seu detalhe.</param>
		/// <returns>Modelo de vista de envio.</returns>
        public IUploadViewModel CreateUploadViewModel(IWebExportProxy webExportProxy, IList<IMediaItem> mediaItems)
        {
            // Every call builds its own StreamProvider, TransferCalculator and MediaItemValidator.
            // Nothing is shared between upload models, and this validator is not the one passed to
            // CreateMainExportViewModel.
            return InjectErrorHandler(new UploadViewModel(webExportProxy, new StreamProvider(), mediaItems, new TransferCalculator(), new MediaItemValidator())
            {
                NotificationCenter = this.NotificationCenter
            });
        }

        /// <summary>
        /// Cria um modelo de vista da janela de envio da comunidade.
        /// </summary>
        /// <param name="webExportProxy">Proxy web.</param>
        /// <param name="mediaItems">Items a apresentar no seu detalhe.</param>
        /// <param name="generalProperties">Propriedades do utilizador que se aplicam aos items do tab.</param>
		/// <returns>Modelo de vista da janela de envio.</returns>
        public IUploadWindowViewModel CreateUploadWindowViewModel(IWebExportProxy webExportProxy, IList<IMediaItem> mediaItems, IDictionary<UploadProperty, string> generalProperties)
        {
            // CreateUploadViewModel already gives the inner model the error handler and the
            // notification center. The window model and the model it wraps therefore share one
            // handler.
            var uploadViewModel = CreateUploadViewModel(webExportProxy, mediaItems);
            // GeneralProperties are set after the upload model is built and before it is wrapped,
            // so the window model receives a model that already carries them.
            uploadViewModel.GeneralProperties = generalProperties;

            // The factory is passed on so that screens opened from the upload window are built the
            // same way and get the same error handler.
            return InjectErrorHandler(new UploadWindowViewModel(uploadViewModel, ViewFactory, this)
            {
                NotificationCenter = this.NotificationCenter
            });
        }

        /// <summary>
        /// Cria um modelo de vista de login.
        /// </summary>
        /// <param name="community">Comunidade para a qual será criado o modelo.</param>
        /// <returns>Modelo de vista do login.</returns>
        public ILoginViewModel CreateLoginViewModel(ICommunity community)
        {
            return InjectErrorHandler(new LoginViewModel(community));
        }

        /// <summary>
        /// Cria um modelo de vista de autorização.
        /// </summary>
        /// <param name="community">Comunidade para a qual será criado o modelo.</param>
        /// <returns>Modelo de vista da autorização.</returns>
        public IAuthorizationViewModel CreateAuthorizationViewModel(ICommunity community)
        {                       
            // Like the main, placeholder and finished models, this one gets the view factory and
            // this factory so it can open further screens.
            return InjectErrorHandler(new AuthorizationViewModel(community, ViewFactory, this));
        }

        /// <summary>
        /// Cria um modelo de vista de Web Viewer.
        /// </summary>
        /// <param name="title">Título da página web a apresentar.</param>
        /// <param name="webAddress">Endereço da página web a apresentar.</param>
        /// <param name="AccessTokenParameterName">Nome do parâmetro para o token.</param>
        /// <returns>Modelo de vista do Web Viewer.</returns>
        public IWebViewModel CreateWebViewModel(string title, Uri webAddress, string AccessTokenParameterName)
        {
            return InjectErrorHandler(new WebViewModel(title, webAddress, AccessTokenParameterName, true));
        }

        /// <summary>
        /// Creates a new <see cref="IUpdateViewModel"/> instance from a given <see cref="IWebUpdateManager"/> instance.
        /// </summary>
        /// <param name="webUpdateManager">Web update manager to based the model instance on.</param>
        /// <returns>New <see cref="IUpdateViewModel"/> instance.</returns>
        public IUpdateViewModel CreateUpdateViewModel(IWebUpdateManager webUpdateManager)
        {
            return InjectErrorHandler(new UpdateViewModel(webUpdateManager));
        }

        /// <summary>
        /// Cria um modelo de vista do placeholder da comunidade.
        /// </summary>
        /// <param name="community">Comunidade para a qual será criado o modelo.</param>
        /// <param name="mediaItems">Items a serem criados.</param>
        /// <returns>Modelo de vista do placeholder.</returns>
        public ICommunityPlaceholderViewModel CreateCommunityPlaceholderViewModel(ICommunity community, IList<IMediaItem> mediaItems)
        {
            return InjectErrorHandler(new CommunityPlaceholderViewModel(community, mediaItems, ViewFactory,this));
        }

        /// <summary>
        /// Cria um modelo de vista do loading
        /// </summary>
        /// <param name="message">Mensagem a apresentar</param>
        /// <returns>Modelo de vista do loading</returns>
        public ILoadingViewModel CreateLoadingViewModel(string message)
        {
            // Message is set by the initializer after the parameterless constructor, so it is not
            // yet set while the constructor runs.
            return InjectErrorHandler(new LoadingViewModel()
            {
                Message = message
            });
        }
        
        /// <summary>
        /// Cria um ModelView da janela "Upload Finished"
        /// </summary>
        /// <param name="communityName">Nome da comunidade</param>
        /// <param name="mediaItems">Items que vão ser enviados.</param>
        /// <returns>ViewModel da janela do "Upload Finished"</returns>
        public IUploadFinishedViewModel CreateUploadFinishedViewModel(string communityName, IList<IMediaItem> mediaItems)
        {
            return InjectErrorHandler(new UploadFinishedViewModel(communityName, mediaItems, ViewFactory, this));
        }

        /// <summary>
        /// Cria um modelo de vista da janela "Formato inválido" para os items de um certo tipo
        /// </summary>
        /// <param name="title">Título da dialog</param>
        /// <param name="mediaType">Tipo de items</param>
        /// <returns>ViewModel da janela de formato inválido</returns>
        public IFormatNotSupportedViewModel CreateFormatNotSupportedViewModel(string title, MediaType mediaType)
        {
            // The thumbnail provider is used only here. No other model built by this factory
            // receives it.
            return InjectErrorHandler(new FormatNotSupportedViewModel(ThumbnailProvider, title, mediaType));
        }

        /// <summary>
        /// Ao ViewModel criado, atribui o Error Handler, caso esteja definido na classe, depois
        /// retorna o mesmo
        /// </summary>
        /// <param name="viewModel">ViewModel em que pode ser definido o Error Handler</param>
        /// <returns>ViewModel com Error Handler</returns>
        private T InjectErrorHandler<T>(T viewModel) where T: IViewModel
        {
            // The handler is read once, when the model is built, so models created before
            // GeneralErrorHandler is set or changed keep the handler they had. When it is null,
            // HandleError is left untouched and the model keeps its own value instead of being
            // given null.
            if (GeneralErrorHandler != null)
                viewModel.HandleError = GeneralErrorHandler;
            // The same instance is returned, typed as T, so every factory method can wrap its
            // construction in one call and still return its own interface type.
            return viewModel;
        }
    }
}
