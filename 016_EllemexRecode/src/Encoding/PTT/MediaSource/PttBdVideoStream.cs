/*
 * Reads one Blu-ray video stream's bit rate, codec, size and frame rate from the transcoder item's
 * meta information in the constructor, derives the aspect ratio from the size, and keeps all
 * values read-only.
 */
namespace Ellemex.Recode.Encoding
{
    using Ellemex.License;
    using Ellemex.Recode.CommonContracts;
    using Ellemex.Recode.Helper;
    using NMTTranscoderLib;

    /// <summary>
    /// The video stream of a Blu-ray title, described by the disc's item meta information.
    /// </summary>
    internal class PttBdVideoStream : PttBdItem, IVideoStream
    {
        public PttBdVideoStream(INMTranscoderItemConfigurator configurator, PttItem parent, PttItem previous, int internalIndex)
            : base(configurator, parent, previous, internalIndex)
        {
            BitRate = MetadataHelper.GetMetaInfoIntValue(configurator, "BdItem.MetaData.Video.BitRate");
            Codec = MetadataHelper.GetMetaInfoStringValue(configurator, "BdItem.MetaData.Video.Codec");
            VideoResolution = new Resolution(MetadataHelper.GetMetaInfoIntValue(configurator, "BdItem.MetaData.Video.Width"),
                                             MetadataHelper.GetMetaInfoIntValue(configurator, "BdItem.MetaData.Video.Height"));
            double frameRate;
            // The frame rate arrives as text and is parsed with the invariant culture, so a dot is
            // the decimal separator whatever the user's locale. A value that does not parse gives
            // 0.
            FrameRate = double.TryParse(MetadataHelper.GetMetaInfoStringValue(configurator, "BdItem.MetaData.Video.FrameRate"),
                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out frameRate) ? frameRate : 0.0;
            // The double cast avoids integer division: 1920 over 1080 gives about 1.78 instead of
            // 1. A vertical size of 0 gives 0 instead of a division by zero.
            AspectRatio = VideoResolution.Vertical > 0 ? (double)VideoResolution.Horizontal / VideoResolution.Vertical : 0.0;
            // The scan type is not read from the meta information, and no license limitation is
            // set for video.
            ScanType = VideoScanType.Unknown;
            LicenseLimitation = LicenseLimitationId.None;
        }

        public int BitRate { get; private set; }
        public double FrameRate { get; private set; }
        public Resolution VideoResolution { get; private set; }
        public string Codec { get; private set; }
        public VideoScanType ScanType { get; private set; }
        public double AspectRatio { get; private set; }
        public LicenseLimitationId LicenseLimitation { get; private set; }
    }
}
