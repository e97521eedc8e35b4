// Stand-in for the asset manager's ITag: the tags of one kind (e.g. "AI") recorded for a media file.

using System.Collections;

namespace SelleVan.AssetsManager
{
    public interface ITag
    {
        /// <summary>
        /// The tag names (strings).
        /// </summary>
        IEnumerator GetTags();
    }
}
