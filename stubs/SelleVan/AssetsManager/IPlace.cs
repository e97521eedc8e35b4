// Stand-in for the asset manager's IPlace: where a media file was taken.

namespace SelleVan.AssetsManager
{
    public interface IPlace
    {
        string OriginalName { get; }
    }
}
