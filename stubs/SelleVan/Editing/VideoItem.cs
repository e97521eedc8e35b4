// Stand-in for the editing engine's VideoItem: a video clip on a track.

namespace SelleVan.Editing
{
    public class VideoItem : AVFileItem
    {
        public int Rotation { get; set; }
    }
}
