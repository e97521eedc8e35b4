/*
 * Holds the pre-trim timeline's layout constants and the arithmetic that maps frame counts to
 * pixel widths at a zoom factor, with one frame spanning ONE_FRAME_WIDTH pixels at zoom 1.
 */
using System;
using System.Linq;

namespace SelleVan.EditingUI
{
    public static class PreTrimConstant
    {
        public const long ONE_FRAME_WIDTH = 22;

        public static readonly double MAX_ZOOM_RATE = 0.9;

        public const long SCROLLUNIT = 15;

        public const long SLIPTHUMBWIDTH = 34;

        public static long TIMEBARLENGTH = 514;

        private static readonly int DEFAULT_TIMELINE_SECONDS = 601;

        /// <summary>
        /// Example: 10 frames at zoom 0.5 span 10 × 22 × 0.5 = 110 pixels; ConvertUIWidthToTime
        /// reverses this, rounding to the nearest frame.
        /// </summary>
        public static double ConvertTimeToUIWidth(double zoom, long time)
        {
            return (double)(time * ONE_FRAME_WIDTH * zoom);
        }

        public static long ConvertUIWidthToTime(double zoom, double width)
        {
            return (long)Math.Round(width / ONE_FRAME_WIDTH / zoom);
        }

        /// <summary>
        /// Zoom at which all TotalFrame frames exactly fill width; ComputeMaxZoom does the same for
        /// framerate frames, one second's worth.
        /// </summary>
        public static double ComputeMinZoom(long TotalFrame, double width)
        {
            double zoom = 0.0;

            zoom = width / (TotalFrame * ONE_FRAME_WIDTH);

            return zoom;
        }

        public static double ComputeMaxZoom(double framerate, double width)
        {
            double zoom = 0.0;

            zoom = width / (framerate * ONE_FRAME_WIDTH);

            return zoom;
        }

        public static long GetScrollViewerTime(long time, double frameRate)
        {
            // Dividing by 0.9 lengthens positive times, e.g. 900 becomes 1000; zero or negative
            // times come back unchanged.
            long theTime = (long)(time / MAX_ZOOM_RATE);
            if (theTime <= time)
            {
                return time;
            }

            return theTime;
        }

        public static long GetMinTime(double frameRate)
        {
            // Example: 29.97 fps rounds up to 30, giving 30 × 601 = 18030 frames.
            return (long)(Math.Ceiling(frameRate) * DEFAULT_TIMELINE_SECONDS);
        }

        /// <summary>
        /// Euclid's greatest common divisor; returns 0 when both inputs are 0, and the other input
        /// when one is 0.
        /// </summary>
        public static int CalMaxDivisor(int n1, int n2)
        {
            int max = Math.Max(n1, n2);
            n2 = Math.Min(n1, n2);
            n1 = max;

            int remainder = 0;
            while (n2 != 0)
            {
                n1 = n1 > n2 ? n1 : n2;
                remainder = n1 % n2;
                n1 = n2;
                n2 = remainder;
            }

            return n1;
        }
    }
}
