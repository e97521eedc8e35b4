using System;

namespace SelleVan.Common
{
    /// <summary>
    /// Converts between durations in 100-nanosecond units and frame counts at a frame rate.
    /// </summary>
    public static class RefTime
    {
        public const long UNIT_PER_SECOND = 10000000L;

        /// <summary>
        /// The nearest whole frame; a frame rate of zero or below gives 0.
        /// </summary>
        public static long DurationToFrameCount(long duration, double frameRate)
        {
            if (frameRate <= 0)
            {
                return 0;
            }
            return (long)Math.Round(duration * frameRate / UNIT_PER_SECOND);
        }

        /// <summary>
        /// The duration of that many frames, rounded to the nearest unit; a frame rate of zero or below gives 0.
        /// </summary>
        public static long FrameCountToDuration(long frameCount, double frameRate)
        {
            if (frameRate <= 0)
            {
                return 0;
            }
            return (long)Math.Round(frameCount * UNIT_PER_SECOND / frameRate);
        }
    }
}
