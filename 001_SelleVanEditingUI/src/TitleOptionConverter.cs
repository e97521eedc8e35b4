/*
 * Maps a frame-rate option to frames per second by grouping the options that share a rate, with
 * the 1001-based rates kept as exact quotients; options not listed give 0.
 */
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Turns the frame rate of a project's options into frames per second.
    /// </summary>
    public static class TitleOptionConverter
    {
        /// <summary>
        /// Frames per second of a fixed frame rate; 0 for the automatic, original and custom ones.
        /// </summary>
        public static double FrameRateToDouble(OptionsFrameRate frameRate)
        {
            switch (frameRate)
            {
                case OptionsFrameRate.FrameRate_23_976:
                case OptionsFrameRate.NTSC_P24:
                    // 24000/1001 is about 23.976; dividing in double keeps the full quotient
                    // instead of the rounded 23.976.
                    return 24000.0 / 1001.0;
                case OptionsFrameRate.FrameRate_24:
                case OptionsFrameRate.PAL_P24:
                    return 24.0;
                case OptionsFrameRate.FrameRate_25:
                case OptionsFrameRate.PAL:
                case OptionsFrameRate.PAL_P25:
                    return 25.0;
                case OptionsFrameRate.FrameRate_29_97:
                case OptionsFrameRate.NTSC:
                case OptionsFrameRate.OriginalFrameRate_29_97:
                case OptionsFrameRate.OriginalFrameRate_2997_PULLUP:
                    // The original and pull-up 29.97 options report the same 30000/1001 rate as
                    // plain NTSC.
                    return 30000.0 / 1001.0;
                case OptionsFrameRate.ForceFrameRate30:
                case OptionsFrameRate.NTSC_P30:
                    return 30.0;
                case OptionsFrameRate.FrameRate_50:
                    return 50.0;
                case OptionsFrameRate.FrameRate_59_94:
                    return 60000.0 / 1001.0;
                case OptionsFrameRate.ForceFrameRate60:
                    return 60.0;
                default:
                    // A result of 0 means the option has no fixed rate.
                    return 0.0;
            }
        }
    }
}
