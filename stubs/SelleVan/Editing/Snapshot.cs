// Stand-in for the editing engine's Snapshot: renders one frame of a timeline at a given time as a picture. The renderer is
// absent here: no frame can be had and GetVideoFrame answers null (callers then save nothing).

using System.Windows.Media.Imaging;

namespace SelleVan.Editing
{
    public class Snapshot
    {
        public Snapshot(Timeline timeline)
        {
        }

        /// <summary>
        /// Skip black frames: take the first frame at or after the time that is not black.
        /// </summary>
        public bool IsSkipBlackVideo { get; set; }

        public BitmapFrame GetVideoFrame(long time)
        {
            return null;
        }
    }
}
