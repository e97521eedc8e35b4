/*
 * Maps between the options-side enums (OptionsVideoMode, and OptionsResolution with
 * OptionsAspectRatio) and the timeline's SampleFormat and VideoResolution. It also picks a
 * VideoResolution from a measured VMDResolution. Unknown inputs fall back to one catch-all value
 * per direction, so no conversion fails, but not every conversion is reversible.
 */
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public sealed class TimelineFormatConverter
    {
        internal static SampleFormat ConvertToVideoFormat(OptionsVideoMode value)
        {
            switch (value)
            {
                case OptionsVideoMode.NTSC:
                    return SampleFormat.NTSC;
                case OptionsVideoMode.PAL:
                    return SampleFormat.PAL;
                default:
                    // Every mode other than NTSC and PAL becomes MPEG4. The reverse method turns
                    // every format other than NTSC and PAL into HDMI, so HDMI goes to MPEG4 and
                    // comes back as HDMI.
                    return SampleFormat.MPEG4;
            }
        }

        internal static OptionsVideoMode ConvertFromVideoFormat(SampleFormat value)
        {
            switch (value)
            {
                case SampleFormat.NTSC:
                    return OptionsVideoMode.NTSC;
                case SampleFormat.PAL:
                    return OptionsVideoMode.PAL;
                default:
                    return OptionsVideoMode.HDMI;
            }
        }

        internal static VideoResolution ConvertToVideoResolution(OptionsResolution resolution, OptionsAspectRatio aspectRatio)
        {
            switch (resolution)
            {
                case OptionsResolution.Resolution_1280x720: return VideoResolution.Resolution_720p;
                case OptionsResolution.Resolution_1440x1080: return VideoResolution.Resolution_1080p;
                case OptionsResolution.Resolution_1920x1080: return VideoResolution.Resolution_1080i;
                case OptionsResolution.Resolution_3840x2160: return VideoResolution.Resolution_2160p30;
                case OptionsResolution.Resolution_4096x2048: return VideoResolution.Resolution_2048p24;
                case OptionsResolution.Resolution_4096x2160: return VideoResolution.Resolution_2160p24;
                case OptionsResolution.Resolution_4096x2304: return VideoResolution.Resolution_2304p24;
                case OptionsResolution.Resolution_720x576:
                    // 720x576 is split by aspect ratio: 16:9 gives 576p, and any other ratio gives
                    // 480p.
                    if (aspectRatio == OptionsAspectRatio.AspectRatio_16x9)
                    {
                        return VideoResolution.Resolution_576p;
                    }
                    else
                    {
                        return VideoResolution.Resolution_480p;
                    }
                default:
                    return VideoResolution.Custom;
            }
        }

        internal static OptionsResolution ConvertFromVideoResolution(VideoResolution resolution)
        {
            switch (resolution)
            {
                case VideoResolution.Resolution_720p: return OptionsResolution.Resolution_1280x720;
                case VideoResolution.Resolution_1080p: return OptionsResolution.Resolution_1440x1080;
                case VideoResolution.Resolution_1080i: return OptionsResolution.Resolution_1920x1080;
                case VideoResolution.Resolution_2160p30: return OptionsResolution.Resolution_3840x2160;
                case VideoResolution.Resolution_2048p24: return OptionsResolution.Resolution_4096x2048;
                case VideoResolution.Resolution_2160p24: return OptionsResolution.Resolution_4096x2160;
                case VideoResolution.Resolution_2304p24: return OptionsResolution.Resolution_4096x2304;
                case VideoResolution.Resolution_480p:
                // Both 480p and 576p map back to 720x576, so the aspect ratio is needed to tell
                // them apart again. Custom and every other unlisted value become
                // Resolution_NoneComputerAspectRatio.
                case VideoResolution.Resolution_576p: return OptionsResolution.Resolution_720x576;
                default: return OptionsResolution.Resolution_NoneComputerAspectRatio;
            }
        }

        internal static VideoResolution ConvertToVideoResolution(VMDResolution resolution, VMDAspectRatio aspectRatio, 
            bool bTryGetByClosest, bool isPortraitVideoProject = false)
        {
            // The portrait check runs before any snapping, so only an exact 1080x1920 in a
            // portrait project takes this shortcut.
            if (isPortraitVideoProject && resolution.Width == 1080 && resolution.Height == 1920)
            {
                return VideoResolution.Resolution_1080p_9_16;
            }

            int width = resolution.Width;
            // With bTryGetByClosest, the width is replaced by the value GetClosesetValue returns
            // from TimelineSetting.DefinedResolutionWidths. Without it, only exact widths match;
            // for example, 1366x768 ends as Custom.
            if (bTryGetByClosest)
            {
                width = ClosestElementFinder.GetClosesetValue(width, TimelineSetting.DefinedResolutionWidths);
            }

            switch (width)
            {
                case 720:
                    // A null aspect ratio counts as not 4:3, so 720-wide input without a ratio
                    // becomes 576p.
                    if (aspectRatio != null && aspectRatio.Is4x3)
                    {
                        return VideoResolution.Resolution_480p;
                    }
                    else 
                    {
                        return VideoResolution.Resolution_576p;
                    }
                case 1080:
                    // Any 1080-wide input that reaches this switch becomes the 9:16 resolution,
                    // even outside a portrait project.
                    return VideoResolution.Resolution_1080p_9_16;
                case 1280:
                    return VideoResolution.Resolution_720p;
                case 1440:
                    return VideoResolution.Resolution_1080p;
                case 1920:
                    return VideoResolution.Resolution_1080i;
                case 3840:
                    return VideoResolution.Resolution_2160p30;
                case 4096:
                    // 4096-wide input also needs a matching height, snapped against
                    // TimelineSetting.Defined4kResolutionHeights when requested. For example,
                    // 4096x2160 gives 2160p24, while 4096x1716 without snapping breaks out of the
                    // switch and returns Custom.
                    int height = resolution.Height;
                    if (bTryGetByClosest)
                    {
                        height = ClosestElementFinder.GetClosesetValue(height, TimelineSetting.Defined4kResolutionHeights);
                    }
                    switch (height)
                    {
                        case 2048: return VideoResolution.Resolution_2048p24;
                        case 2160: return VideoResolution.Resolution_2160p24;
                        case 2304: return VideoResolution.Resolution_2304p24;
                    }
                    break;
                default: 
                    break;
            }
            return VideoResolution.Custom;
        }
    }
}
