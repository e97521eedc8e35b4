/*
 * Opens a media item's file for reading and wraps it in a transfer stream named after the file.
 */
using MITETOR.WebCommunity.Core.Model.IO;
using MITETOR.WebCommunity.Core.Interfaces;
using System.IO;


namespace MITETOR.WebCommunity.Core.Model
{
    public class StreamProvider : IStreamProvider
    {
        public ITransferStream ConvertToStream(IMediaItem mediaItem)
        {
            if (mediaItem == null) return null;
            // A null item or a missing file yields null rather than an exception. The opened
            // stream is not closed here.
            if (!File.Exists(mediaItem.URI)) return null;
            Stream stream = File.OpenRead(mediaItem.URI);
            return new TransferStream(mediaItem, stream) { StreamName = Path.GetFileName(mediaItem.URI) };
        }
    }
}
