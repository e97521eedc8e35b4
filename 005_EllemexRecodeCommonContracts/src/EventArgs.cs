/*
 * Event payloads and delegate types for job logging, progress, import previews and page actions.
 * Every payload class here carries a JobId, so one handler can tell jobs apart. The remaining
 * delegates take plain EventArgs.
 */
using System;
using System.Drawing;

namespace Ellemex.Recode.CommonContracts
{
    public class EventArgsLogging : EventArgs
    {
        public String JobId { get; set; }
        public MessagePriority Priority { get; set; }
        public String LogMessage { get; set; }
    }

    /// <summary>
    /// Holds the identity shared by both progress payloads. State changes derive from it with
    /// State, and progress updates derive from it with a numeric Value.
    /// </summary>
    public class EventArgsProgressBase : EventArgs
    {
        public String JobId { get; set; }
        public String Name { get; set; }
        public ProgressType Type { get; set; }
        public ProgressSubType SubType { get; set; }
    }

    public class EventArgsProgressState : EventArgsProgressBase
    {
        public ProgressState State { get; set; }
    }

    public class EventArgsProgress : EventArgsProgressBase
    {
        public double Value { get; set; }
    }

    public class PreviewArgs : EventArgs
    {
        public String JobId { get; set; }
        /// <summary>
        /// The Bitmap is handed to the listener, and this type never disposes it.
        /// </summary>
        public Bitmap Frame { get; set; }
    }

    public delegate void EventHandlerLogging(object sender, EventArgsLogging args);
    public delegate void EventHandlerProgress(object sender, EventArgsProgress args);
    public delegate void EventHandlerProgressState(object sender, EventArgsProgressState args);
    public delegate void ExpandAdvancedQualitySettings(object sender, EventArgs args);
    public delegate void MoveFocusToDefaultButton(object sender, EventArgs args);
    public delegate void PreviewDelegate(object sender, PreviewArgs args);
    public delegate void RefreshPage(object sender, EventArgs args);
}
