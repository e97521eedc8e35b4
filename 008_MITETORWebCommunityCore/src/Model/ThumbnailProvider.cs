/*
 * Supplies default thumbnails for audio, video and image media from the resources at the given
 * URI. Each picture is looked up on first request and then cached in its own field, and
 * DefaultThumbnailForMediaType maps a media type to one of the three.
 */
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.WebCommunity.Core.Interfaces;
using System.Windows.Media.Imaging;
using MITETOR.Utils.Client.Tools;

namespace MITETOR.WebCommunity.Core.Model
{
    public class ThumbnailProvider : ResourceProviderBase, IThumbnailProvider
    {
        /// <summary>
        /// Each field stays null until its getter's first successful lookup.
        /// </summary>
        private BitmapFrame _defaultAudioThumbnail;
        private BitmapFrame _defaultVideoThumbnail;
        private BitmapFrame _defaultImageThumbnail;

        public ThumbnailProvider(string resourceUri) : base(resourceUri) {}
        /// <summary>
        /// Unknown shares the image picture. Any other MediaType value not listed returns null.
        /// </summary>
        public BitmapFrame DefaultThumbnailForMediaType(MediaType mediaType)
        {
            if (mediaType == MediaType.Audio)
                return DefaultAudioThumbnail;
            if (mediaType == MediaType.Video)
                return DefaultVideoThumbnail;
            if (mediaType == MediaType.Image)
                return DefaultImageThumbnail;
            if (mediaType == MediaType.Unknown)
                return DefaultImageThumbnail;
            return null;
        }

        public BitmapFrame DefaultAudioThumbnail
        {
            get 
            {
                // A lookup that yields null or a non-BitmapFrame is not cached, so it is retried
                // on every access. The video and image getters follow the same pattern.
                if (_defaultAudioThumbnail == null)
                {
                    _defaultAudioThumbnail = ValueForResourceKey("DefaultAudioThumbnail") as BitmapFrame;
                }
                return _defaultAudioThumbnail;
            }
        }

        public BitmapFrame DefaultVideoThumbnail
        {
            get
            {
                if (_defaultVideoThumbnail == null)
                {
                    _defaultVideoThumbnail = ValueForResourceKey("DefaultVideoThumbnail") as BitmapFrame;
                }
                return _defaultVideoThumbnail;
            }
        }

        public BitmapFrame DefaultImageThumbnail
        {
            get
            {
                if (_defaultImageThumbnail == null)
                {
                    _defaultImageThumbnail = ValueForResourceKey("DefaultImageThumbnail") as BitmapFrame;
                }
                return _defaultImageThumbnail;
            }
        }
    }
}
