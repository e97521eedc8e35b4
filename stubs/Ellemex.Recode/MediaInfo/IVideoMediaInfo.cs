// Stand-in for the engine's video media information: a video medium with its thumbnail.
using System.Windows.Media.Imaging;

namespace Ellemex.Recode.MediaInfo
{
    public interface IVideoMediaInfo : IMediaInfo
    {
        BitmapImage Thumbnail { get; }
    }
}
