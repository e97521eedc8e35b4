// Stand-in for the editing engine's ExpressTrackOperation: the storyboard (easy mode) operations on a video track, whose clips lie back to back: add, remove, move, replace, cut and trim by index, and the clips' fade transitions.

using System;
using System.Collections.Generic;
using System.Linq;
using SelleVan.Assets.Interface;
using SelleVan.Common;

namespace SelleVan.Editing
{
    public class ExpressTrackOperation : IDisposable
    {
        private readonly VideoTrack _videoTrack;
        private readonly Dictionary<SourceItem, TransitionItem[]> _backup = new Dictionary<SourceItem, TransitionItem[]>();

        public ExpressTrackOperation(VideoTrack videoTrack)
        {
            _videoTrack = videoTrack;
        }

        public VideoTrack VideoTrack
        {
            get { return _videoTrack; }
        }

        private List<VisualItem> Clips
        {
            get { return _videoTrack.Items.OrderBy(i => i.StartTime).ToList(); }
        }

        /// <summary>
        /// The start of the clip at the index (the end of the movie past the last clip).
        /// </summary>
        private long StartOfIndex(int index)
        {
            List<VisualItem> clips = Clips;
            if (index <= 0 || clips.Count == 0)
            {
                return 0;
            }
            return index >= clips.Count ? clips[clips.Count - 1].EndTime : clips[index].StartTime;
        }

        public void Add(int index, VisualItem item, bool checkLinkItem)
        {
            Add(index, new List<VisualItem> { item }, checkLinkItem);
        }

        /// <summary>
        /// Puts the items before the clip at the index; the clips after them move right.
        /// </summary>
        public void Add(int index, List<VisualItem> items, bool checkLinkItem)
        {
            long start = StartOfIndex(index);
            foreach (VisualItem item in items)
            {
                item.StartTime = start;
                _videoTrack.Insert(new List<VisualItem> { item }, start, TrackOperateMode.Insert);
                start += item.Duration;
            }
        }

        /// <summary>
        /// Takes the clip off; the clips after it close the gap.
        /// </summary>
        public void Remove(VisualItem item)
        {
            _videoTrack.Remove(item, TrackOperateMode.Ripple);
        }

        public void Remove(IList<VisualItem> items)
        {
            foreach (VisualItem item in items.ToList())
            {
                Remove(item);
            }
        }

        /// <summary>
        /// Moves the clips at the old indexes, in their order, to stand before the clip now at
        /// newIndex.
        /// </summary>
        public void Move(IList<int> oldIndexes, int newIndex)
        {
            List<VisualItem> clips = Clips;
            List<VisualItem> moving = oldIndexes.Where(i => i >= 0 && i < clips.Count).Select(i => clips[i]).ToList();
            List<VisualItem> rest = clips.Except(moving).ToList();
            int insertAt = clips.Take(Math.Max(0, newIndex)).Count(c => !moving.Contains(c));
            rest.InsertRange(insertAt, moving);
            Relay(rest);
        }

        /// <summary>
        /// Puts the items in place of the clip at the index.
        /// </summary>
        public void Replace(int index, List<VisualItem> items, bool checkLinkItem, long startTime, AudioItem removedSourceAudio)
        {
            List<VisualItem> clips = Clips;
            if (index >= 0 && index < clips.Count)
            {
                Remove(clips[index]);
            }
            Add(index, items, checkLinkItem);
        }

        /// <summary>
        /// Splits the clip under the time in two.
        /// </summary>
        public VisualItem Cut(long time)
        {
            VisualItem clip = Clips.FirstOrDefault(i => i.StartTime < time && time < i.EndTime);
            return clip == null ? null : _videoTrack.Cut(clip, time);
        }

        /// <summary>
        /// Moves one edge of the clip by offset frames; the clips after it follow so none overlap
        /// and no gap opens.
        /// </summary>
        public void Trim(VisualItem item, long offset, bool isLeft, bool keepStart)
        {
            item.TrimEx(isLeft, offset, true);
            Relay(Clips);
        }

        /// <summary>
        /// Every picture gets the duration (frames).
        /// </summary>
        public void SetDurationForAllImage(long duration)
        {
            foreach (VisualItem item in Clips.Where(i => i is ImageItem))
            {
                item.Duration = duration;
            }
            Relay(Clips);
        }

        /// <summary>
        /// The theme music follows the movie's length; without a movie theme there is none to update.
        /// </summary>
        public void UpdateMovieThemeMusic(long offset)
        {
            Timeline movie = _videoTrack.Parent as Timeline;
            if (movie != null)
            {
                movie.RaiseTimelineChanged(TimelineChangeAction.timelineVersionChanged);
            }
        }

        #region Transitions

        public void AddTransition(SourceItem item, TransitionItem transition, TransitionType type)
        {
            if (item == null)
            {
                return;
            }
            transition.TransitionType = type;
            if (type == TransitionType.FadeOut || type == TransitionType.AlphaFadeOut)
            {
                item.FadeOutTransition = transition;
            }
            else
            {
                item.FadeInTransition = transition;
            }
        }

        public void RemoveTransition(SourceItem item, TransitionType type)
        {
            if (item == null)
            {
                return;
            }
            if (type == TransitionType.FadeOut || type == TransitionType.AlphaFadeOut)
            {
                item.FadeOutTransition = null;
            }
            else
            {
                item.FadeInTransition = null;
            }
        }

        /// <summary>
        /// Puts a copy of the transition where the type says: at every cut, at the start, at the end,
        /// or (the random kinds) on the clips that have none or on all.
        /// </summary>
        public void ApplyTransitions(VideoTrack track, ApplyTransitionType type, TransitionItem transition)
        {
            List<SourceItem> clips = track.Items.OrderBy(i => i.StartTime).OfType<SourceItem>().ToList();
            for (int i = 0; i < clips.Count; i++)
            {
                switch (type)
                {
                    case ApplyTransitionType.FadeIn:
                        if (i == 0)
                        {
                            clips[i].FadeInTransition = (TransitionItem)transition.Clone();
                        }
                        break;
                    case ApplyTransitionType.FadeOut:
                        if (i == clips.Count - 1)
                        {
                            clips[i].FadeOutTransition = (TransitionItem)transition.Clone();
                        }
                        break;
                    case ApplyTransitionType.OnEmpytSource:
                    case ApplyTransitionType.RandomOnEmpytSource:
                        if (i > 0 && clips[i].FadeInTransition == null)
                        {
                            clips[i].FadeInTransition = (TransitionItem)transition.Clone();
                        }
                        break;
                    default:
                        if (i > 0)
                        {
                            clips[i].FadeInTransition = (TransitionItem)transition.Clone();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps the clips' fades so they can be put back after a change that drops them.
        /// </summary>
        public void BackupTransitions()
        {
            _backup.Clear();
            foreach (SourceItem clip in _videoTrack.Items.OfType<SourceItem>())
            {
                _backup[clip] = new[] { clip.FadeInTransition, clip.FadeOutTransition };
            }
        }

        public void RestoreTransitions()
        {
            foreach (KeyValuePair<SourceItem, TransitionItem[]> pair in _backup)
            {
                if (pair.Key.Parent == _videoTrack)
                {
                    pair.Key.FadeInTransition = pair.Value[0];
                    pair.Key.FadeOutTransition = pair.Value[1];
                }
            }
            _backup.Clear();
        }

        /// <summary>
        /// The deleted clips' fades are not to be put back.
        /// </summary>
        public void DeleteBackupTransitions(IList<VisualItem> deletedItems)
        {
            foreach (SourceItem clip in deletedItems.OfType<SourceItem>())
            {
                _backup.Remove(clip);
            }
        }

        #endregion

        /// <summary>
        /// Lays the clips back to back in the given order from the start of the movie.
        /// </summary>
        private static void Relay(IList<VisualItem> clips)
        {
            long start = 0;
            foreach (VisualItem clip in clips)
            {
                clip.StartTime = start;
                start += clip.Duration;
            }
        }

        public void Dispose()
        {
            _backup.Clear();
        }
    }
}
