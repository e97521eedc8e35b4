/*
 * Maps video, audio and format enum values to the captions shown in the editing UI, mostly drawn
 * from the localized Strings resources. There are two families of enums: the Options* types, and
 * the SampleFormat, VideoResolution and AudioChannel types. Several method names are overloaded
 * across the two families. Each method is a stateless switch. An unmatched value falls back to the
 * enum's own name or to an empty string, depending on the method. No state is shared, so the
 * methods can be called in any order.
 */
using System;
using SelleVan.Common;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    #region Caption String Generator

    /// <summary>
    /// Has no fields, so every method is a pure lookup whose result depends only on its arguments
    /// and on what Strings returns at call time.
    /// </summary>
    public static class CaptionStringGenerator
    {
        /// <summary>
        /// Each of the eight listed movie types has its own resource caption; any other value,
        /// including an undefined numeric cast, falls through to ToString.
        /// </summary>
        public static string GetMovieTypeCaption(OptionsMovieType type)
        {
            switch (type)
            {
                case OptionsMovieType.VCD:
                    return Strings.EditingUIMovieTypeVCD;
                case OptionsMovieType.SVCD:
                    return Strings.EditingUIMovieTypeSVCD;
                case OptionsMovieType.DVDVideo:
                    return Strings.EditingUIMovieTypeDVDVideo;
                case OptionsMovieType.MiniDVD:
                    return Strings.EditingUIMovieTypeMiniDVD;
                case OptionsMovieType.DVDVideoFRExp:
                    return Strings.EditingUIMovieTypeDVDVFR;
                case OptionsMovieType.DVDVideoVRExp:
                    return Strings.EditingUIMovieTypeDVDVR;
                case OptionsMovieType.AVCHD:
                    return Strings.EditingUIMovieTypeAVCHD;
                case OptionsMovieType.BDMovie:
                    return Strings.EditingUIMovieTypeBDMV;
            }
            // Enum ToString yields the member name, or the number itself for a value with no named
            // member, so this fallback never returns an empty string.
            return type.ToString();
        }

        /// <summary>
        /// Covers the Options video mode enum; the SampleFormat overload further down maps PAL and
        /// NTSC to the same captions and adds one for the custom format.
        /// </summary>
        public static string GetVideoModeCaption(OptionsVideoMode videoMode)
        {
            switch (videoMode)
            {
                case OptionsVideoMode.PAL:
                    return Strings.EditingUIPAL;
                case OptionsVideoMode.NTSC:
                    return Strings.EditingUINTSC;
            }
            return videoMode.ToString();
        }

        /// <summary>
        /// Returns the pixel aspect caption. The aspect ratio is read only for Video_1 (the full
        /// D1 size); every other resolution ignores it.
        /// </summary>
        public static string GetAspectName(OptionsResolution resolution, OptionsAspectRatio aspectRatio)
        {
            switch (resolution)
            {
                // The four quarter-size variants share the square pixel caption whatever
                // aspectRatio is.
                case OptionsResolution.Video_1_4:
                case OptionsResolution.Commercial_1_4:
                case OptionsResolution.DV25_1_4:
                case OptionsResolution.DV50_1_4:
                    return Strings.EditingUIPixelNameSquare;
                case OptionsResolution.DV50:
                    return Strings.EditingUIPixelNameHD;
                // Wide selects the D1W caption, and every other aspect value, not just a standard
                // one, selects D1S.
                case OptionsResolution.Video_1:
                    if (aspectRatio == OptionsAspectRatio.Wide)
                        return Strings.EditingUIPixelNameD1W;
                    else
                        return Strings.EditingUIPixelNameD1S;
                case OptionsResolution.Commercial_1_3:
                    return Strings.EditingUIPixelNameD1_2_3;
                case OptionsResolution.Commercial_1_2:
                    return Strings.EditingUIPixelNameD1_1_2;
                case OptionsResolution.Commercial_1_1:
                    return Strings.EditingUIPixelNameD1_1_4;
            }

            // Unlike the VideoResolution overload, an unmatched resolution here yields its enum
            // name instead of an empty string.
            return resolution.ToString();
        }

        /// <summary>
        /// Gives a short scan label only for the three DV resolutions; for any other resolution the
        /// frame rate is never examined and the result is empty.
        /// </summary>
        public static string GetFrameRateName(OptionsResolution resolution, OptionsFrameRate frameRate)
        {
            switch (resolution)
            {
                case OptionsResolution.DV25_1_4:
                case OptionsResolution.DV50:
                case OptionsResolution.DV50_1_4:
                    {
                        // Both 24p rates share one label. For example, DV50 with
                        // OptionsFrameRate.PAL gives "50i", and with PAL_P25 it gives "50p".
                        switch (frameRate)
                        {
                            case OptionsFrameRate.PAL_P24:
                            case OptionsFrameRate.NTSC_P24:
                                return "24p";
                            case OptionsFrameRate.PAL:
                                return "50i";
                            case OptionsFrameRate.NTSC:
                                return "60i";
                            case OptionsFrameRate.PAL_P25:
                                return "50p";
                            case OptionsFrameRate.NTSC_P30:
                                return "60p";
                        }
                        // A frame rate not listed above leaves the inner switch, and this break
                        // reaches the empty return after the outer switch.
                        break;
                    }
                default:
                    return string.Empty;
            }

            return string.Empty;
        }

        public static string GetAudioChannelCaption(OptionsAudioFormat audioFormat)
        {
            switch (audioFormat)
            {
                case OptionsAudioFormat.Stereo:
                    return Strings.EditingUIAudioChannelStereo;
                case OptionsAudioFormat.Surround:
                    return Strings.EditingUIAudioChannelSurround;
            }
            return audioFormat.ToString();
        }

        /// <summary>
        /// Same name as the Options overload but keyed by SampleFormat; overload resolution picks
        /// it by the argument's type.
        /// </summary>
        public static string GetVideoModeCaption(SampleFormat videoMode)
        {
            switch (videoMode)
            {
                case SampleFormat.PAL:
                    return Strings.EditingUIPAL;
                case SampleFormat.NTSC:
                    return Strings.EditingUINTSC;
                case SampleFormat.CustomFormat:
                    return Strings.EditingUIVideoFormatCustom;
            }
            return videoMode.ToString();
        }

        /// <summary>
        /// Takes no aspect argument because each D1 member maps straight to either the S or the W
        /// caption.
        /// </summary>
        public static string GetAspectName(VideoResolution resolution)
        {
            switch (resolution)
            {
                case VideoResolution.HighDef_BD_Basic:
                case VideoResolution.HighDef_BD_Full:
                case VideoResolution.UHDTV_4K_3840x2160:
                case VideoResolution.UHDTV_4K_4096x2048:
                case VideoResolution.UHDTV_4K_4096x2304:
                    return Strings.EditingUIPixelNameSquare;
                case VideoResolution.HighDef_BD:
                    return Strings.EditingUIPixelNameHD;
                case VideoResolution.Full_D1_4_3:
                    return Strings.EditingUIPixelNameD1S;
                case VideoResolution.Full_D1_16_9:
                    return Strings.EditingUIPixelNameD1W;
            }

            // A resolution not listed, such as UHDTV_4K_4096x2160 or FullHd_PortraitVideo, gets an
            // empty string here rather than its enum name.
            return string.Empty;
        }

        /// <summary>
        /// Surround51 shares the surround caption used by the Options overload; Mono appears only
        /// in this mapping.
        /// </summary>
        public static string GetAudioChannelCaption(AudioChannel audioFormat)
        {
            switch (audioFormat)
            {
                case AudioChannel.Mono:
                    return Strings.EditingUIAudioChannelMono;
                case AudioChannel.Stereo:
                    return Strings.EditingUIAudioChannelStereo;
                case AudioChannel.Surround51:
                    return Strings.EditingUIAudioChannelSurround;
            }
            return audioFormat.ToString();
        }

        public static string GetNoteCaption(VideoResolution resolution)
        {
            // Starts from the generic notes text and appends a space plus the resolution's own
            // note, so HighDef_BD gives the notes text, a space, then the HD normal note.
            string caption = Strings.EditingUISettingNotes;
            switch (resolution)
            {
                case VideoResolution.HighDef_BD_Full:
                    caption += " " + Strings.EditingUISettingNotesHDFull;
                    break;
                case VideoResolution.HighDef_BD:
                    caption += " " + Strings.EditingUISettingNotesHDNormal;
                    break;
                case VideoResolution.HighDef_BD_Basic:
                    caption += " " + Strings.EditingUISettingNotesHDBasic;
                    break;
                case VideoResolution.Full_D1_16_9:
                case VideoResolution.Full_D1_4_3:
                    caption += " " + Strings.EditingUISettingNotesD1;
                    break;
                case VideoResolution.UHDTV_4K_3840x2160:
                    caption += " " + Strings.EditingUISettingNotesUHDTV_4K_3840x2160;
                    break;
                case VideoResolution.UHDTV_4K_4096x2048:
                    caption += " " + Strings.EditingUISettingNotesUHDTV_4K_4096x2048;
                    break;
                case VideoResolution.UHDTV_4K_4096x2160:
                    caption += " " + Strings.EditingUISettingNotesUHDTV_4K_4096x2160;
                    break;
                case VideoResolution.UHDTV_4K_4096x2304:
                    caption += " " + Strings.EditingUISettingNotesUHDTV_4K_4096x2304;
                    break;
                case VideoResolution.FullHd_PortraitVideo:
                    caption += " " + Strings.EditingUISettingNotesFullHd_PortraitVideo;
                    break;
                default:
                    // An unlisted resolution drops the generic prefix too, so callers get an empty
                    // string rather than a bare notes heading.
                    return string.Empty;
            }

            return caption;
        }
    }

    #endregion
}
