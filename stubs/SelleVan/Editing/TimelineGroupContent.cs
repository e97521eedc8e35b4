// Stand-in for the editing engine's built timeline-group content: the engine (COM) group an item was built into, if any.

using NEE;

namespace SelleVan.Editing
{
    public class TimelineGroupContent
    {
        public TimelineGroupContent(NeTimelineGroup timelineGroup)
        {
            TimelineGroup = timelineGroup;
        }

        /// <summary>
        /// The engine group; null when nothing could be built.
        /// </summary>
        public NeTimelineGroup TimelineGroup { get; private set; }
    }
}
