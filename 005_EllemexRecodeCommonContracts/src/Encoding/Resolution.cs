/*
 * Lists output frame sizes, each packing width and height into one value as width times 10000 plus
 * height, so width is the value divided by 10000 and height the remainder while height stays below
 * 10000. Description attributes give the shown "W x H" text.
 */
using System.ComponentModel;

namespace Ellemex.Recode.CommonContracts.Encoding
{
    public enum Resolution
    {
        /// <summary>
        /// Unknown (-1), KeepOriginal (0) and Custom (1) sit below every packed size, so any value
        /// above 1 is a real frame size.
        /// </summary>
        [LocalizableDescription("idsUnknown")]
        Unknown = -1,
        [LocalizableDescription("idsAutomatic")]
        KeepOriginal = 0,
        [LocalizableDescription("idsCustom")]
        Custom = 1,
        [Description("176 x 144")]
        Res_176x144 = 176 * 10000 + 144,
        [Description("320 x 240")]
        QVGA = 320 * 10000 + 240,
        [Description("379 x 240")]
        Res_379x240 = 379 * 10000 + 240,
        [Description("480 x 272")]
        Res_480x272 = 480 * 10000 + 272,
        [Description("480 x 320")]
        HVGA = 480 * 10000 + 320,
        [Description("640 x 480")]
        VGA = 640 * 10000 + 480,
        [Description("720 x 480")]
        Res_720x480 = 720 * 10000 + 480,
        [Description("720 x 576")]
        PAL = 720 * 10000 + 576,
        [Description("800 x 480")]
        WVGA = 800 * 10000 + 480,
        [Description("960 x 544")]
        Res_960x544 = 960 * 10000 + 544,
        [Description("960 x 640")]
        Res_960x640 = 960 * 10000 + 640,
        [Description("1024 x 600")]
        Res_1024x600 = 1024 * 10000 + 600,
        [Description("1024 x 768")]
        XGA = 1024 * 10000 + 768,
        [Description("1280 x 720")]
        HD_720p = 1280 * 10000 + 720,
        [Description("1280 x 768")]
        WXGA = 1280 * 10000 + 768,
        [Description("1280 x 800")]
        Res_1280x800 = 1280 * 10000 + 800,
        [Description("1152 x 864")]
        XGAPlus = 1152 * 10000 + 864,
        [Description("1440 x 1080")]
        Res_1440x1080 = 1440 * 10000 + 1080,
        [Description("1920 x 1080")]
        HDTV = 1920 * 10000 + 1080,
        /// <summary>
        /// Has the same value as KeepOriginal, so the two compare equal and parse to the same
        /// value.
        /// </summary>
        SourceResolution = KeepOriginal,
    }
}
