namespace Ellemex.Recode.Encoding.PTT.Helpers
{
    /// <summary>
    /// Subtitle kinds of the transcoder.
    /// </summary>
    public static class Subtitles
    {
        /// <summary>
        /// How a subtitle stream is stored: DVD pictures or one of the text formats.
        /// </summary>
        public enum SubtitleFormat
        {
            Unknown,
            Dvd_Subpicture,
            Text_Ass,
            Text_Srt,
            Text_Ssa,
            Text_Utf8,
        }

        /// <summary>
        /// True for the text formats (all but DVD pictures and unknown).
        /// </summary>
        public static bool IsTextSubtitleFormat(SubtitleFormat format)
        {
            return format != SubtitleFormat.Unknown && format != SubtitleFormat.Dvd_Subpicture;
        }
    }
}
