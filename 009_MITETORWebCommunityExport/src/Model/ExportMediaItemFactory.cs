/*
 * Converts between the COM-side file descriptions and internal media items, building on the base
 * MediaItemFactory with the file info and thumbnail providers it is given.
 */
using System.IO;
using MITETOR.Utils.Client.IO;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model;
using MITETOR.WebCommunity.Export.Model.Interfaces;
using MITETOR.WebCommunity.Export.Interop.Interfaces;
using MITETOR.WebCommunity.Export.Interop.CoClasses;

namespace MITETOR.WebCommunity.Export.Model
{
    public class ExportMediaItemFactory : MediaItemFactory, IExportMediaItemFactory
    {
        public ExportMediaItemFactory(IMediaFileInfoProvider mediaFileInfo, IThumbnailProvider thumbnailProvider) : base(mediaFileInfo, thumbnailProvider)
        {
        }

        public IMediaItem CreateMediaItem(IFileMediaItem fileMediaItem)
        {
           // A null input yields null, which the conversion in CommunityExport filters out.
           if(fileMediaItem == null)
                return null;

            IMediaItem mediaItem = null;
            
            if (fileMediaItem.Thumbnail == null)
            {
                mediaItem = base.CreateMediaItem(fileMediaItem.FileName, fileMediaItem.Title, fileMediaItem.Description, null, fileMediaItem.Duration, fileMediaItem.NeedsTranscoding);
            }
            else
            {
                // The COM thumbnail stream is wrapped in ComStream before use; when there is no
                // thumbnail, null is passed instead.
                mediaItem = base.CreateMediaItem(fileMediaItem.FileName, fileMediaItem.Title, fileMediaItem.Description,
                    new ComStream(fileMediaItem.Thumbnail), fileMediaItem.Duration, fileMediaItem.NeedsTranscoding);
            }
            return mediaItem;
        }

        public IFileMediaItem ConvertToFileMediaItem(IMediaItem mediaItem)
        {
            // The item's URI becomes FileName. No thumbnail is carried over, so the result's
            // Thumbnail stays null.
            return new FileMediaItem
            {
                FileName = mediaItem.URI,
                Duration = mediaItem.Duration,
                Title = mediaItem.Title,
                Description = mediaItem.Description,
                NeedsTranscoding = mediaItem.NeedsTranscoding
            };
        }
    }
}
