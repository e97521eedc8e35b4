/*
 * Holds what the format-not-supported view displays: a title, a default thumbnail and a lower-case
 * format name, all derived from the constructor arguments.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MITETOR.StringResources;
using MITETOR.Utils.Client.Abstract;
using MITETOR.Utils.Client.Tools;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.View;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;

namespace MITETOR.WebCommunity.Export.ViewModel
{
    public class FormatNotSupportedViewModel : ViewModelBase, IFormatNotSupportedViewModel
    {
        #region Private Properties
        private IThumbnailProvider ThumbnailProvider { get; set; }
        private MediaType _mediaType;
        #endregion

        #region Constructor
        public FormatNotSupportedViewModel(IThumbnailProvider thumbnailProvider, string title, MediaType mediaType)
        {
            
            ThumbnailProvider = thumbnailProvider;
            Title = title;
            _mediaType = mediaType;
        }
        #endregion
        
        #region Public Properties

        public BitmapFrame Thumbnail
        {
            // The thumbnail is requested from the provider on every read rather than stored.
            get { return ThumbnailProvider.DefaultThumbnailForMediaType(_mediaType); }
        }

        /// <summary>
        /// Plain auto-property: setting it later raises no change notification, so a bound view
        /// keeps the old text.
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        public string Format
        {
            // The enum member's name is lower-cased, so a member named AbcDef would read abcdef.
            get { return _mediaType.ToString().ToLower(); }
        }

        #endregion
    }
}
