/*
 * Picks the encoder's output width and height in steps: a preset resolution ID overrides the
 * profile's own numbers, a non-positive size falls back to the source video, and a quarter turn
 * swaps whichever pair was chosen before it reaches the encoder.
 */
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.JobManager;
using ResolutionId = Ellemex.Recode.CommonContracts.Encoding.Resolution;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// Sets the output size of an encoder from the profile: the profile's size, or the source's
    /// size (swapped for a video turned by 90 or 270 degrees).
    /// </summary>
    public static class ResolutionHelper
    {
        public static void SetCorrectedResolution(IEncoder encoder, RecodeBaseProfile profile, RecodeBaseProfile masterProfile, IVideoStream video, int rotate)
        {
            int width = profile.ResolutionX;
            int height = profile.ResolutionY;
            ResolutionId id = profile.ResolutionID.ID;
            if (id != ResolutionId.KeepOriginal && id != ResolutionId.Custom && id != ResolutionId.Unknown)
            {
                // A preset ID holds both sizes in its value: a value of 12800720 divided by 10000
                // gives width 1280, and the remainder gives height 720.
                width = (int)id / 10000;
                height = (int)id % 10000;
            }
            if ((width <= 0 || height <= 0) && video != null && video.VideoResolution != null)
            {
                width = video.VideoResolution.Horizontal;
                height = video.VideoResolution.Vertical;
            }
            if (rotate == 90 || rotate == 270)
            {
                int swap = width;
                width = height;
                height = swap;
            }
            // When neither the profile nor the source gives a usable size, the encoder's width and
            // height are left as they were.
            if (width > 0 && height > 0)
            {
                encoder.Video.Width.SetBestMatchingSupportedValue(width);
                encoder.Video.Height.SetBestMatchingSupportedValue(height);
            }
        }
    }
}
