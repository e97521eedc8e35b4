// Stand-in for the editing engine's TimelineActionEventArgs: something happened on the timeline, with the item concerned.

using System;

namespace SelleVan.Editing
{
    public class TimelineActionEventArgs : EventArgs
    {
        public TimelineActionEventArgs(TimelineAction timelineAction, object data = null)
        {
            TimelineAction = timelineAction;
            Data = data;
        }

        public TimelineAction TimelineAction { get; private set; }

        public object Data { get; private set; }

        /// <summary>
        /// What the action concerns (the item, the effect view model): the same object as Data.
        /// </summary>
        public object Parameter
        {
            get { return Data; }
        }
    }
}
