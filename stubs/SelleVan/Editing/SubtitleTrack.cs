// Stand-in for the editing engine's SubtitleTrack: a track of subtitle text items, which it writes out as SRT entries.

using System;
using System.Collections.Generic;

namespace SelleVan.Editing
{
    public class SubtitleTrack : Track
    {
        private readonly Dictionary<VisualItem, KeyValuePair<long, long>> _timelineTimes = new Dictionary<VisualItem, KeyValuePair<long, long>>();

        public SubtitleTrack()
        {
            Type = TrackType.Subtitle;
            SupportedItemAssetTypes = SelleVan.Assets.Interface.AssetType.Subtitle;
        }

        /// <summary>
        /// Frames per second the items' frame positions are counted in: the movie setting's rate.
        /// </summary>
        public double FrameRate { get; set; }

        public bool HasSubtitles()
        {
            foreach (VisualItem item in Items)
            {
                if (item is TextItem)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps the exact times (100 ns units) of a subtitle next to its frame position.
        /// </summary>
        public void SetSubtitleTimelineTime(VisualItem item, long startTime, long endTime)
        {
            _timelineTimes[item] = new KeyValuePair<long, long>(startTime, endTime);
        }

        /// <summary>
        /// One entry per text item in time order; the exact times where known, else the frame
        /// positions at FrameRate.
        /// </summary>
        public List<SrtSubtitleEntry> BuildSrtEntries()
        {
            List<SrtSubtitleEntry> entries = new List<SrtSubtitleEntry>();
            foreach (VisualItem item in Items)
            {
                TextItem text = item as TextItem;
                if (text == null)
                {
                    continue;
                }
                KeyValuePair<long, long> times;
                if (!_timelineTimes.TryGetValue(item, out times))
                {
                    times = new KeyValuePair<long, long>(FramesToTicks(item.StartTime), FramesToTicks(item.StartTime + item.Duration));
                }
                entries.Add(new SrtSubtitleEntry(new TimeSpan(times.Key), new TimeSpan(times.Value), text.Text ?? string.Empty));
            }
            entries.Sort((a, b) => a.StartTime.CompareTo(b.StartTime));
            return entries;
        }

        private long FramesToTicks(long frames)
        {
            return FrameRate > 0 ? (long)Math.Round(frames * TimeSpan.TicksPerSecond / FrameRate) : 0;
        }
    }
}
