// Stand-in for the asset manager's MetadataManager: the tags, faces and places kept for the media assets.
// No metadata reader or recogniser is here: nothing is known of any file (null).

namespace SelleVan.AssetsManager
{
    public class MetadataManager
    {
        public ITag GetTag(string fullName, string kind)
        {
            return null;
        }

        public IFaces GetFaces(string fullName)
        {
            return null;
        }

        public IPlace GetPlace(string fullName)
        {
            return null;
        }
    }
}
