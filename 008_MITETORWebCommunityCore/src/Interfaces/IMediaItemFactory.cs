using System.IO;
using MITETOR.WebCommunity.Core.Model.Data;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    public interface IMediaItemFactory
    {
        IMediaItem CreateMediaItem(string filename, string title, string description, Stream thumbnail, long duration, bool needsTranscoding);
        void UpdateMediaItem(MediaItem mediaItem);
    }
}
