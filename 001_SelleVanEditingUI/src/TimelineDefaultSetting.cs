/*
 * Reads and writes the default timeline values kept in EditingSolution.Configuration.Timeline:
 * video format, resolution, frame rate, custom width and height, and audio channel. Each getter
 * and setter passes the value straight through with no checks, so anything a caller sets is stored
 * as is, including a zero or negative custom size. The 5.1 channel check is the exception: it
 * reads a license limitation instead of the configuration.
 */
using SelleVan.Common;
using SelleVan.Editing;
using Ellemex;

namespace SelleVan.EditingUI
{
    public static class TimelineDefaultSetting
    {
        #region Video Format

        internal static SampleFormat GetDefaultVideoFormat()
        {
            return EditingSolution.Configuration.Timeline.VideoFormat;
        }

        internal static void SetDefaultVideoFormat(SampleFormat format)
        {
            EditingSolution.Configuration.Timeline.VideoFormat = format;
        }

        #endregion

        #region Video Resolution

        internal static VideoResolution GetDefaultResolution()
        {
            return EditingSolution.Configuration.Timeline.VideoResolution;
        }

        internal static void SetDefaultResolution(VideoResolution value)
        {
            EditingSolution.Configuration.Timeline.VideoResolution = value;
        }

        #endregion

        #region Frame Rate

        internal static double GetDefaultFrameRate()
        {
            return EditingSolution.Configuration.Timeline.FrameRate;
        }

        internal static void SetDefaultFrameRate(double value)
        {
            EditingSolution.Configuration.Timeline.FrameRate = value;
        }

        #endregion

        #region Custom Value

        /// <summary>
        /// Custom width and height are stored separately, so setting one leaves the other
        /// unchanged.
        /// </summary>
        internal static int GetDefaultCustomWidth()
        {
            return EditingSolution.Configuration.Timeline.CustomWidth;
        }

        internal static void SetDefaultCustomWidth(int value)
        {
            EditingSolution.Configuration.Timeline.CustomWidth = value;
        }

        internal static int GetDefaultCustomHeight()
        {
            return EditingSolution.Configuration.Timeline.CustomHeight;
        }

        internal static void SetDefaultCustomHeight(int value)
        {
            EditingSolution.Configuration.Timeline.CustomHeight = value;
        }

        #endregion

        #region Audio Channel

        internal static AudioChannel GetDefaultAudioChannel()
        {
            return EditingSolution.Configuration.Timeline.AudioChannel;
        }

        internal static void SetDefaultAudioChannel(AudioChannel value)
        {
            EditingSolution.Configuration.Timeline.AudioChannel = value;
        }

        internal static bool IsChannel_5_1_Enabled()
        {
            // The feature counts as enabled for any non-zero limitation value and disabled only
            // for zero. The check does not touch the stored audio channel, so a caller must
            // compare it against the configured value itself.
            return LicenseHelper.GetLimitation(Ellemex.License.LicenseLimitationId.TLAudio5_1Config, false, false) != 0;
        }

        #endregion
    }
}
