/*
 * Creates media items from a file name. The id is an MD5 hex digest of the name, the MIME type and
 * size come from the media file info provider, and the thumbnail is decoded lazily from a stream.
 * The info provider is pointed at one file per call and reset afterwards, so all calls share its
 * state. When a thumbnail stream fails to decode, the thumbnail provider supplies a default
 * picture chosen by media type.
 */
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model.Data;
using System.IO;
using System.Windows.Media.Imaging;
using System;
using System.Security.Cryptography;
using System.Text;

namespace MITETOR.WebCommunity.Core.Model
{
    public class MediaItemFactory : IMediaItemFactory
    {
        private IMediaFileInfoProvider MediaFileInfo { get; set; }
        private IThumbnailProvider ThumbnailProvider { get; set; }

        public MediaItemFactory(IMediaFileInfoProvider mediaFileInfo, IThumbnailProvider thumbnailProvider)
        {
            MediaFileInfo = mediaFileInfo;
            this.ThumbnailProvider = thumbnailProvider;
        }

        #region IMediaItemFactory Members

        public IMediaItem CreateMediaItem(string filename, string title, string description, Stream thumbnail, long duration, bool needsTranscoding)
        {
            // The same file name always gives the same id, so two items made from one path share
            // an id.
            string id = GenerateId(filename);
            var mediaItem = new MediaItem(id, title, description);

            mediaItem.NeedsTranscoding = needsTranscoding;
            // Any failure while reading file info discards the whole item and returns null.
            // NeedsTranscoding is set first because FillWithFileInfo reads it.
            try
            {
                FillWithFileInfo(mediaItem, filename);
            }
            catch (Exception)
            {
                return null;
            }
            FillThumbnail(mediaItem, thumbnail);
            mediaItem.URI = filename;
            mediaItem.Duration = duration;
            mediaItem.Result = ResultType.NotStarted;
            return mediaItem;
            
        }

        /// <summary>
        /// Refreshes the MIME type and size from the item's URI. A failure marks the item
        /// TranscodingFailed instead of throwing.
        /// </summary>
        public void UpdateMediaItem(MediaItem mediaItem)
        {
            try
            {
                FillWithFileInfo(mediaItem, mediaItem.URI);
            }
            catch (Exception)
            {
                mediaItem.Result = ResultType.TranscodingFailed;
            }
        }

        #endregion IMediaItemFactory Members

        #region Private Methods
        private void FillWithFileInfo(MediaItem mediaItem, string filename)
        {
            try
            {
                MediaFileInfo.PointToFile(filename);
                mediaItem.MimeType = MediaFileInfo.GetMimeTypeFromCoreComponents();
                // Size is left unset for items that need transcoding.
                if (!mediaItem.NeedsTranscoding)
                {
                    mediaItem.Size = MediaFileInfo.Length;
                }
            }
            finally
            {
                // Runs even when reading info throws, so the provider does not stay pointed at
                // this file.
                MediaFileInfo.Reset();
            }

        }

        private void FillThumbnail(MediaItem mediaItem, Stream stream)
        {
            mediaItem.ThumbnailStream = stream;
            // Only stores a factory here; the stream is decoded when the factory is called. OnLoad
            // caching makes the bitmap read all its pixels during creation.
            mediaItem.ThumbnailFactoryMethod = 
                theStream => {
                    try
                    {
                        return BitmapFrame.Create(theStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    }
                    catch (Exception) 
                    { 
                        // Decoding errors fall back to a default picture instead of propagating.
                        return GetDefaultThumbnail(mediaItem); 
                    } 
                };
        }

        private BitmapFrame GetDefaultThumbnail(MediaItem mediaItem)
        {
            MediaType mediaType = MediaType.Unknown;
            try
            {
                // Items that need transcoding are treated as video. Otherwise the part of the MIME
                // type before the slash is parsed case-insensitively, so "audio/mpeg" gives Audio.
                if (mediaItem.NeedsTranscoding)
                {
                    mediaType = MediaType.Video;
                }
                else
                {
                    string stringMediaType = mediaItem.MimeType.Split('/')[0];
                    mediaType = (MediaType)Enum.Parse(typeof(MediaType), stringMediaType, true);
                }
            }
            catch (Exception) { }

            // Unknown is kept when parsing fails, for example with a null MIME type or a prefix
            // that matches no enum name.
            return ThumbnailProvider.DefaultThumbnailForMediaType(mediaType);
        }

        private string GenerateId(string idBase)
        {
            Byte[] hashValue, inputBytes;
            var hasher = new MD5CryptoServiceProvider();
            // Encoding.Default depends on the system code page, so the id for a non-ASCII name can
            // differ between machines.
            inputBytes = Encoding.Default.GetBytes(idBase);
            hashValue = hasher.ComputeHash(inputBytes);
            // BitConverter yields dash-separated pairs such as "0A-1B-…". Removing the dashes
            // leaves 32 uppercase hex characters.
            var hexaString = new StringBuilder(BitConverter.ToString(hashValue));
            return hexaString.Replace("-", "").ToString();
        }
        #endregion Private Methods
    
    }
}
