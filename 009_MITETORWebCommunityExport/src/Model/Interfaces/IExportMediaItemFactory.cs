using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Export.Interop.Interfaces;

namespace MITETOR.WebCommunity.Export.Model.Interfaces
{
    /// <summary>
    /// Turns the host's file items into media items and back.
    /// </summary>
    public interface IExportMediaItemFactory : IMediaItemFactory
    {
        IMediaItem CreateMediaItem(IFileMediaItem fileMediaItem);
        IFileMediaItem ConvertToFileMediaItem(IMediaItem mediaItem);
    }
}
