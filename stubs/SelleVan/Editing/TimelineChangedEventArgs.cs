// Stand-in for the editing engine's TimelineChangedEventArgs: what changed on the timeline.

using System;

namespace SelleVan.Editing
{
    public class TimelineChangedEventArgs : EventArgs
    {
        public TimelineChangedEventArgs(TimelineChangeAction type)
        {
            Type = type;
        }

        public TimelineChangeAction Type { get; private set; }
    }
}
