using System;
using System.Collections.Generic;
using System.Linq;
using SelleVan.Assets.Interface;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The rhythm rules: clips dropped over music with beat markers are cut to end on the beats, and
    /// may get random transitions between them.
    /// </summary>
    public static class AudioBeatRuleHelper
    {
        private static readonly TransitionType[] RandomTransitionTypes = { TransitionType.CrossFade, TransitionType.FadeIn, TransitionType.FadeOut };
        private static readonly Random Random = new Random();

        /// <summary>
        /// The audio items of the movie's other tracks that have beat markers and reach into the time
        /// range from start to end.
        /// </summary>
        public static List<AudioItem> GetAudioItemsWithBeats(Timeline movie, Track target, long start, long end)
        {
            if (movie == null)
            {
                return new List<AudioItem>();
            }
            return movie.ReadOnlyTracks
                .Where(t => t != target)
                .SelectMany(t => t.Items.OfType<AudioItem>())
                .Where(a => a.BeatMarkerManager.ReadOnlyMarkers.Count > 0 && a.StartTime < end && a.EndTime > start)
                .OrderBy(a => a.StartTime)
                .ToList();
        }

        /// <summary>
        /// The beats (movie frames) of the audio items after the position, in order.
        /// </summary>
        private static List<long> GetBeats(long position, IEnumerable<AudioItem> audioItems)
        {
            return audioItems
                .SelectMany(a => a.BeatMarkerManager.ReadOnlyMarkers.Select(m => a.StartTime + m.Position - a.LeftOffset))
                .Where(b => b > position)
                .Distinct()
                .OrderBy(b => b)
                .ToList();
        }

        /// <summary>
        /// Lays the items one after another from the position, each ending on the next beat. A video
        /// clip too short to reach its beat keeps its length (hasReplacedWithDefaultValue tells it);
        /// once the beats run out the items keep their lengths. snappedItems are the items that were
        /// cut to a beat.
        /// </summary>
        public static List<VisualItem> RebuildItemsBySnapToBeatMarker(long position, List<VisualItem> items, List<AudioItem> audioItems,
            out bool hasReplacedWithDefaultValue, out List<VisualItem> snappedItems, bool keepOrder)
        {
            hasReplacedWithDefaultValue = false;
            snappedItems = new List<VisualItem>();
            List<long> beats = GetBeats(position, audioItems);
            List<VisualItem> result = new List<VisualItem>();
            long start = position;
            int beatIndex = 0;
            foreach (VisualItem item in items)
            {
                while (beatIndex < beats.Count && beats[beatIndex] <= start)
                {
                    beatIndex++;
                }
                item.StartTime = start;
                if (beatIndex < beats.Count)
                {
                    long length = beats[beatIndex] - start;
                    bool canStretch = item.AssetType != AssetType.Video || item.NativeMediaDuration <= 0 || item.LeftOffset + length <= item.NativeMediaDuration;
                    if (canStretch)
                    {
                        item.Duration = length;
                        snappedItems.Add(item);
                    }
                    else
                    {
                        hasReplacedWithDefaultValue = true;
                    }
                }
                result.Add(item);
                start = item.StartTime + item.Duration;
            }
            return result;
        }

        public static List<VisualItem> RebuildItemsBySnapToBeatMarker(long position, List<VisualItem> items, List<AudioItem> audioItems,
            out bool hasReplacedWithDefaultValue, out IList<VisualItem> snappedItems, bool keepOrder)
        {
            List<VisualItem> snapped;
            List<VisualItem> result = RebuildItemsBySnapToBeatMarker(position, items, audioItems, out hasReplacedWithDefaultValue, out snapped, keepOrder);
            snappedItems = snapped;
            return result;
        }

        /// <summary>
        /// Each item after the first gets a fade-in transition of a randomly chosen kind, as long as
        /// the configured transition, where the item is long enough for it.
        /// </summary>
        public static void ApplyRandomTransitions(List<VisualItem> items, double frameRate)
        {
            foreach (SourceItem item in items.Skip(1).OfType<SourceItem>())
            {
                TransitionItem transition = SelleVan.Editing.TimelineHelper.CreateCrossFadeTransition(frameRate);
                transition.TransitionType = RandomTransitionTypes[Random.Next(RandomTransitionTypes.Length)];
                if (transition.Duration > 0 && transition.Duration < item.Duration)
                {
                    item.FadeInTransition = transition;
                }
            }
        }

        /// <summary>
        /// True when the audio item lies on the movie's narration track.
        /// </summary>
        public static bool IsInNarrationTrack(AudioItem item)
        {
            Track track = item == null ? null : item.Parent as Track;
            Timeline movie = track == null ? null : track.Parent as Timeline;
            if (movie == null)
            {
                return false;
            }
            return movie.NarrationTrack == track;
        }

        /// <summary>
        /// After the beats of the audio item changed, the clips of the other tracks that lie over it
        /// are laid on the beats again, as one undo step.
        /// </summary>
        public static void BeatDetectionReadjust(AudioItem item)
        {
            Track audioTrack = item == null ? null : item.Parent as Track;
            Timeline movie = audioTrack == null ? null : audioTrack.Parent as Timeline;
            if (movie == null || EditingViewSolution.Current == null)
            {
                return;
            }
            EditingViewSolution.Current.History.Start("UndoUnit_ReadjustToRhythm", EditingViewSolution.OnTimelineChanged);
            foreach (Track track in movie.ReadOnlyTracks.Where(t => t != audioTrack && !(t is AudioTrack)))
            {
                List<VisualItem> clips = track.Items.Where(i => i.StartTime >= item.StartTime && i.StartTime < item.EndTime).OrderBy(i => i.StartTime).ToList();
                if (clips.Count == 0)
                {
                    continue;
                }
                bool replaced;
                List<VisualItem> snapped;
                RebuildItemsBySnapToBeatMarker(clips[0].StartTime, clips, new List<AudioItem> { item }, out replaced, out snapped, true);
            }
            EditingViewSolution.Current.History.Commit();
        }
    }
}
