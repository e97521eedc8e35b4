// Stand-in for the asset manager's AssetAdderProgressChangedArgs: which file the asset adder just took in.

namespace SelleVan.AssetsManager
{
    public class AssetAdderProgressChangedArgs
    {
        public AssetAdderProgressChangedArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}
