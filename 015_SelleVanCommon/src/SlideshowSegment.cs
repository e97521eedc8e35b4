namespace SelleVan.Common
{
    /// <summary>
    /// One picture of a slideshow file and the time it is shown from and for.
    /// </summary>
    public class SlideshowSegment
    {
        public string FilePath { get; set; }

        public long StartTime { get; set; }

        public long Duration { get; set; }
    }
}
