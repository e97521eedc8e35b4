// Stand-in for the asset manager of the editor's media library: adds files to the library in the background; the stand-in library adds files at once, so nothing is ever being added.
namespace SelleVan.AssetsManager
{
    public class MediaAssetManager
    {
        private static readonly MediaAssetManager _instant = new MediaAssetManager();

        public static MediaAssetManager Instant
        {
            get { return _instant; }
        }

        private MediaAssetManager()
        {
        }

        /// <summary>Whether files are being added to the library in the background: never here.</summary>
        public bool IsAddingFiles()
        {
            return false;
        }

        /// <summary>Cancels the files being added; there are none.</summary>
        public void CancelAsync()
        {
        }
    }
}
