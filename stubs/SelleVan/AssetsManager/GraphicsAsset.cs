// Stand-in for the asset manager's GraphicsAsset: a title, background or object asset; one from a content pack can be used only if the licence grants the pack.

namespace SelleVan.AssetsManager
{
    public class GraphicsAsset : Asset
    {
        public string FullName { get; private set; }

        public string GroupName { get; private set; }

        /// <summary>
        /// The content pack (application id) the asset comes with; 0 for the built-in assets.
        /// </summary>
        public int PackageAffiliation { get; private set; }

        /// <summary>
        /// Built-in assets can always be used; a pack's assets only with a licence for the pack,
        /// which the licence system here never grants.
        /// </summary>
        public bool CanUse
        {
            get { return PackageAffiliation == 0 || Ellemex.License.License.IsValid; }
        }
    }
}
