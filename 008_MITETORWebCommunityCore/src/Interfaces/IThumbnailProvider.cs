using System.Windows.Media.Imaging;
using MITETOR.WebCommunity.Core.Model.Data;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    public interface IThumbnailProvider
    {
        BitmapFrame DefaultThumbnailForMediaType(MediaType mediaType);
    }
}
