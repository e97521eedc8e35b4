using System.Windows.Media.Imaging;
using MITETOR.WebCommunity.Core.Model.Data;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// The thumbnail shown for an item that brings none, by media type.
    /// </summary>
    public interface IThumbnailProvider
    {
        BitmapFrame DefaultThumbnailForMediaType(MediaType mediaType);
    }
}
