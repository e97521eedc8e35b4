// Stand-in for the editing engine's TimelineRange: a span of the timeline in frames (start and length).

namespace SelleVan.Editing
{
    public class TimelineRange
    {
        public TimelineRange(long startTime, long duration)
        {
            StartTime = startTime;
            Duration = duration;
        }

        public long StartTime { get; private set; }

        public long Duration { get; private set; }
    }
}
