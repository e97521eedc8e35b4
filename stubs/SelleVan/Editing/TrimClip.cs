// Stand-in for the editing engine's TrimClip: one kept span (in and out frame) of a clip being pre-trimmed.

namespace SelleVan.Editing
{
    public class TrimClip
    {
        public TrimClip(long start, long end)
        {
            StartTime = start;
            EndTime = end;
        }

        public long StartTime { get; set; }

        public long EndTime { get; set; }
    }
}
