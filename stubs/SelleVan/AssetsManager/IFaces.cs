// Stand-in for the asset manager's IFaces: the faces recognised in a media file.

using System.Collections;

namespace SelleVan.AssetsManager
{
    public interface IFaces
    {
        /// <summary>
        /// The faces (Face objects).
        /// </summary>
        IEnumerator GetFaces();
    }
}
