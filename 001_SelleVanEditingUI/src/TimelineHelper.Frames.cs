using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Frame/time conversions the players of the editor use (the engine reports positions in 100-ns units,
    /// the views count frames).
    /// </summary>
    public static partial class TimelineHelper
    {
        public static long FrameCountToDuration(long frameCount, double frameRate)
        {
            return RefTime.FrameCountToDuration(frameCount, frameRate);
        }

        public static long DurationToFrameCount(long duration, double frameRate)
        {
            return RefTime.DurationToFrameCount(duration, frameRate);
        }
    }
}
