// Stand-in for the asset manager's PictureFile: a picture file asset with its size and format (no image reader here: they stay unknown).

using SelleVan.Assets.Interface;
using SelleVan.Common;

namespace SelleVan.AssetsManager
{
    public class PictureFile : FileAsset
    {
        public PictureFile(AssetId assetId, string fullName)
            : base(assetId, fullName, MediaTypes.Picture)
        {
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public IImageStream ImageFormat { get; private set; }
    }
}
