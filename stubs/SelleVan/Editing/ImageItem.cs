// Stand-in for the editing engine's ImageItem: a picture on a track.

namespace SelleVan.Editing
{
    public class ImageItem : SourceItem
    {
    }
}
