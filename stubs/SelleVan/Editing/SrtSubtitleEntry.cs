// Stand-in for the editing engine's SrtSubtitleEntry: one subtitle of an SRT file, its times from the start of the movie and its text.

using System;

namespace SelleVan.Editing
{
    public class SrtSubtitleEntry
    {
        public SrtSubtitleEntry(TimeSpan startTime, TimeSpan endTime, string text)
        {
            StartTime = startTime;
            EndTime = endTime;
            Text = text;
        }

        public TimeSpan StartTime { get; private set; }

        public TimeSpan EndTime { get; private set; }

        public string Text { get; private set; }
    }
}
