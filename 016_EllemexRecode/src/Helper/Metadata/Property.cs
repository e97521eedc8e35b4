/*
 * The enum members have no explicit values, so each takes its position, from FileName = 0 to
 * ProductionYear = 25. Inserting a member renumbers every member after it.
 */
namespace Ellemex.Recode.Helper.Metadata
{
    /// <summary>
    /// The media properties the source information shows.
    /// </summary>
    public enum Property
    {
        FileName,
        FileSize,
        FileFormat,
        FolderPath,
        LastModified,
        Duration,
        VideoCodec,
        VideoBitRate,
        VideoMaxBitrate,
        VideoBitRateMode,
        Resolution,
        FrameRate,
        ScanType,
        AspectRatio,
        PixelAspectRatio,
        AudioCodec,
        AudioBitRate,
        AudioMaxBitRate,
        AudioBitRateMode,
        AudioChannels,
        AudioSampleRate,
        /// <summary>
        /// The tags from here on come after the audio members, but Helper lists them under
        /// GeneralProperties.
        /// </summary>
        Album,
        Artist,
        TrackNumber,
        Genre,
        ProductionYear,
    }
}
