/*
 * Sorts the media properties into the three groups the source information shows. Together the
 * three arrays hold each of the 26 Property members exactly once, so a new Property has to be
 * added to one of them to belong to a group.
 */
namespace Ellemex.Recode.Helper.Metadata
{
    /// <summary>
    /// The groups the source information shows: general, video and audio properties.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Holds the file facts and also the tag values Album through ProductionYear.
        /// </summary>
        public static readonly Property[] GeneralProperties =
        {
            Property.FileName, Property.FileSize, Property.FileFormat, Property.FolderPath, Property.LastModified,
            Property.Duration, Property.Album, Property.Artist, Property.TrackNumber, Property.Genre, Property.ProductionYear,
        };

        public static readonly Property[] VideoProperties =
        {
            Property.VideoCodec, Property.VideoBitRate, Property.VideoMaxBitrate, Property.VideoBitRateMode, Property.Resolution,
            Property.FrameRate, Property.ScanType, Property.AspectRatio, Property.PixelAspectRatio,
        };

        public static readonly Property[] AudioProperties =
        {
            Property.AudioCodec, Property.AudioBitRate, Property.AudioMaxBitRate, Property.AudioBitRateMode,
            Property.AudioChannels, Property.AudioSampleRate,
        };
    }
}
