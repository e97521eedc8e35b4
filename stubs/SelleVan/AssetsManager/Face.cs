// Stand-in for the asset manager's Face: one recognised face (the person's name).

namespace SelleVan.AssetsManager
{
    public class Face
    {
        public string Name { get; private set; }
    }
}
