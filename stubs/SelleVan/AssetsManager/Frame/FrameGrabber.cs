// Stand-in for the asset library's FrameGrabber: the source a FrameManager takes a frame from (a media file, a stream of it).

using System.Drawing;
using SelleVan.Assets.Interface;

namespace SelleVan.AssetsManager.Frame
{
    public abstract class FrameGrabber
    {
        /// <summary>
        /// Skip black frames: take the first frame at or after the position that is not black.
        /// </summary>
        public bool IsSkipBlackFrame { get; set; }

        /// <summary>
        /// The frame at <paramref name="position"/> scaled to <paramref name="size"/>; null when it can't be had.
        /// </summary>
        public abstract FrameSource GrabFrame(long position, Size size);
    }
}
