// Stand-in for the editing engine's MediaItem: a clip of a media file (video, audio or picture) on a track, with the file it shows.

namespace SelleVan.Editing
{
    public class MediaItem : SourceItem
    {
        /// <summary>
        /// The media file the clip shows.
        /// </summary>
        public string FullName
        {
            get { return AssetID == null ? null : AssetID.FileName; }
        }
    }
}
