/*
 * Names video codecs and formats; most members carry a Description for display, while NoVideo,
 * MpegVideoStream and EllemexDigital have no attribute. Zero is Unknown, the default.
 */
using System.ComponentModel;

namespace Ellemex.Recode.CommonContracts.Encoding
{
    public enum VideoEncoding
    {
        [LocalizableDescription("idsUnknown")]
        Unknown = 0,
        [Description("H.263")]
        H_263,
        [Description("AVC/H.264")]
        H_264,
        [Description("MPEG-2")]
        Mpeg2,
        /// <summary>
        /// Shares the "MPEG-2" text with Mpeg2, so the description alone cannot tell these two
        /// apart.
        /// </summary>
        [Description("MPEG-2")]
        Mpeg2LibRecode,
        [Description("MPEG-4 SP/ASP")]
        Mpeg4,
        [Description("Theora")]
        Theora,
        [Description("VC-1")]
        VC_1,
        [Description("WMV9")]
        WMV9,
        NoVideo,
        [Description("DVD-Video")]
        Dvd,
        [Description("MPEG-1")]
        MpegPart1,
        MpegVideoStream,
        EllemexDigital,
        [Description("SVCD")]
        SVCD,
        [Description("Video CD")]
        VideoCD,
        /// <summary>
        /// These aliases share the values of earlier members, so, for example, WMV equals VC_1 and
        /// AVC equals H_264.
        /// </summary>
        None = NoVideo,
        DVDVideo = Dvd,
        AVC = H_264,
        H263 = H_263,
        MpegPart2 = Mpeg4,
        WMV = VC_1,
        WMV9Main = WMV9,
    }
}
