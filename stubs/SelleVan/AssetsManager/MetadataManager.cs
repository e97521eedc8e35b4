// Stand-in for the asset manager's MetadataManager: the tags, faces and places kept for the media assets.

namespace SelleVan.AssetsManager
{
    public class MetadataManager
    {
    }
}
