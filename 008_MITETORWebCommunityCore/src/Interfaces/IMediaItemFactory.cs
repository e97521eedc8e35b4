using System.IO;
using MITETOR.WebCommunity.Core.Model.Data;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// Makes the export's media items from the host's files, and updates one after transcoding.
    /// </summary>
    public interface IMediaItemFactory
    {
        IMediaItem CreateMediaItem(string filename, string title, string description, Stream thumbnail, long duration, bool needsTranscoding);
        void UpdateMediaItem(MediaItem mediaItem);
    }
}
