// Stand-in for the editing engine's Timeline: the movie's tracks in order, its play head, mode and applied movie theme.

using System;
using System.Collections.Generic;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.Editing
{
    public class Timeline : SelleVan.Common.DataNode
    {
        private readonly System.Collections.ObjectModel.ObservableCollection<Track> _tracks = new System.Collections.ObjectModel.ObservableCollection<Track>();
        private long _currentTime;
        private string _introText;
        private string _outroText;

        public Timeline()
        {
            _tracks.CollectionChanged += RecordTracksChange;
        }

        /// <summary>
        /// Records a track added or removed into the open undo step: undo takes the added track off
        /// its index and puts the removed one back there, redo the other way round.
        /// </summary>
        private void RecordTracksChange(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Track added = e.NewItems != null ? (Track)e.NewItems[0] : null;
            Track removed = e.OldItems != null ? (Track)e.OldItems[0] : null;
            int index = added != null ? e.NewStartingIndex : e.OldStartingIndex;
            History.Record(new DelegateUndoUnit(() => SwapTrack(index, added, removed), () => SwapTrack(index, removed, added)));
        }

        private void SwapTrack(int index, Track from, Track to)
        {
            if (from != null)
            {
                _tracks.RemoveAt(index);
            }
            if (to != null)
            {
                _tracks.Insert(index, to);
                to.Parent = this;
            }
        }

        /// <summary>
        /// Builds the movie into an editing engine timeline for the player. The engine is absent here:
        /// creating its timeline fails as on a machine without it (class not registered).
        /// </summary>
        public NEE.NeTimeline ToTimelineCOM()
        {
            return new NEE.NeTimelineClass();
        }

        /// <summary>
        /// Raised when the movie's content or a track's visibility changed.
        /// </summary>
        public event TimelineChangedEventHandler TimelineChanged;

        public void RaiseTimelineChanged(TimelineChangeAction action)
        {
            TimelineChangedEventHandler handler = TimelineChanged;
            if (handler != null)
            {
                handler(this, new TimelineChangedEventArgs(action));
            }
        }

        private readonly ChapterManager _chapterManager = new ChapterManager();

        public ChapterManager ChapterManager
        {
            get { return _chapterManager; }
        }

        /// <summary>
        /// The height (pixels) the timeline's track area was given.
        /// </summary>
        public TrackHeight Height { get; set; }

        /// <summary>
        /// Raised when the movie holds more objects than the licence allows.
        /// </summary>
        public event EventHandler OutOfLimitationObjectsHandler;

        /// <summary>
        /// Once a movie is loaded its views are told the content is new.
        /// </summary>
        public void AfterMovieLoaded()
        {
            RaiseTimelineChanged(TimelineChangeAction.timelineVersionChanged);
        }

        private string _savedState = string.Empty;

        /// <summary>
        /// The items of the movie (track, start, length, asset) in one text, to tell changes by.
        /// </summary>
        private string CurrentState()
        {
            System.Text.StringBuilder state = new System.Text.StringBuilder();
            for (int t = 0; t < Tracks.Count; t++)
            {
                foreach (VisualItem item in Tracks[t].Items)
                {
                    state.Append(t).Append(':').Append(item.StartTime).Append('+').Append(item.Duration).Append('@')
                        .Append(item.AssetID == null ? string.Empty : item.AssetID.Id.ToString()).Append(';');
                }
            }
            return state.ToString();
        }

        /// <summary>
        /// True when the movie's items changed since the last clear; clear makes the current state
        /// the one to compare with.
        /// </summary>
        public bool IsChanged(bool clear)
        {
            string state = CurrentState();
            bool changed = state != _savedState;
            if (clear)
            {
                _savedState = state;
            }
            return changed;
        }

        /// <summary>
        /// True when a video track holds a video clip.
        /// </summary>
        public bool HasMainVideoItem()
        {
            foreach (Track track in Tracks)
            {
                if (track is VideoTrack)
                {
                    foreach (VisualItem item in track.Items)
                    {
                        if (item is VideoItem)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when the movie holds anything but video clips.
        /// </summary>
        public bool HasOtherItems()
        {
            foreach (Track track in Tracks)
            {
                foreach (VisualItem item in track.Items)
                {
                    if (!(item is VideoItem))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public IList<Track> Tracks
        {
            get { return _tracks; }
        }

        private ReadOnlyObservableList<Track> _readOnlyTracks;

        public ReadOnlyObservableList<Track> ReadOnlyTracks
        {
            get { return _readOnlyTracks ?? (_readOnlyTracks = new ReadOnlyObservableList<Track>(_tracks)); }
        }

        public IEnumerable<Track> AllTimelineTracks
        {
            get { return _tracks; }
        }

        /// <summary>
        /// Zoom of the timeline view (kept with the movie).
        /// </summary>
        public double ZoomRatio { get; set; }

        public bool IsWorkspaceEnabled { get; set; }

        public long MarkIn { get; set; }

        public long MarkOut { get; set; }

        /// <summary>
        /// True once the user placed the mark in or out himself.
        /// </summary>
        public bool IsMarkUserDefined { get; set; }

        public bool IsModified { get; set; }

        public double AppliedMovieThemeMusicBalance { get; set; }

        public bool AppliedMovieThemeMusicEnabled { get; set; }

        public bool AppliedMovieThemePanZoomEnabled { get; set; }

        public bool AppliedSceneDetection { get; set; }

        /// <summary>
        /// The first video track.
        /// </summary>
        public VideoTrack MainVideoTrack
        {
            get { return System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<VideoTrack>(_tracks)); }
        }

        /// <summary>
        /// The narration track: the last track, an audio track, in the easy and in the expert movie.
        /// </summary>
        public AudioTrack NarrationTrack
        {
            get { return System.Linq.Enumerable.LastOrDefault(_tracks) as AudioTrack; }
        }

        public List<VisualItem> AllVideoAndImageItems
        {
            get
            {
                List<VisualItem> items = new List<VisualItem>();
                foreach (Track track in _tracks)
                {
                    foreach (VisualItem item in track.Items)
                    {
                        if (item is VideoItem || item is ImageItem)
                        {
                            items.Add(item);
                        }
                    }
                }
                return items;
            }
        }

        /// <summary>
        /// End of the movie, hidden items included.
        /// </summary>
        public long DurationWithInvisilbleItems
        {
            get
            {
                long end = 0;
                foreach (Track track in _tracks)
                {
                    end = Math.Max(end, track.DurationWithInvisibleItems);
                }
                return end;
            }
        }

        public bool HasEmptyTracks
        {
            get { return System.Linq.Enumerable.Any(_tracks, t => t.Items.Count == 0); }
        }

        public void RemoveEmptyTracks()
        {
            foreach (Track track in System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(_tracks, t => t.Items.Count == 0)))
            {
                _tracks.Remove(track);
            }
        }

        /// <summary>
        /// Removes the movie's items of the assets.
        /// </summary>
        public void RemoveItemsByAssetID(IList<SelleVan.Assets.Interface.AssetId> assetIds)
        {
            foreach (Track track in _tracks)
            {
                foreach (VisualItem item in System.Linq.Enumerable.ToList(track.Items))
                {
                    if (item.AssetID != null && assetIds.Contains(item.AssetID))
                    {
                        track.Remove(item, SelleVan.Common.TrackOperateMode.Normal);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the span [start, start + length) from every track: items after it move left.
        /// </summary>
        public void ShiftRemove(long start, long length)
        {
            foreach (Track track in _tracks)
            {
                track.ShiftRemove(start, length);
            }
        }

        /// <summary>
        /// Empties every track.
        /// </summary>
        public void Clear()
        {
            foreach (Track track in _tracks)
            {
                track.RemoveAll();
            }
        }

        /// <summary>
        /// After the movie's frame rate changed, each item keeps its times: its place, length and
        /// trimmed-off parts, and those of the transitions on its ends, are scaled by the ratio of
        /// the new rate to the old, and it counts at the new rate.
        /// </summary>
        public void UpdateItemsFrameRate(double oldRate, double newRate)
        {
            if (oldRate <= 0 || newRate <= 0)
            {
                return;
            }
            HashSet<VisualItem> scaled = new HashSet<VisualItem>();
            foreach (Track track in _tracks)
            {
                foreach (VisualItem item in track.Items)
                {
                    ScaleFrames(item, oldRate, newRate, scaled);
                    SourceItem source = item as SourceItem;
                    if (source != null)
                    {
                        ScaleFrames(source.FadeInTransition, oldRate, newRate, scaled);
                        ScaleFrames(source.FadeOutTransition, oldRate, newRate, scaled);
                    }
                }
            }
        }

        private static void ScaleFrames(VisualItem item, double oldRate, double newRate, HashSet<VisualItem> scaled)
        {
            if (item == null || !scaled.Add(item))
            {
                return;
            }
            item.StartTime = (long)Math.Round(item.StartTime * newRate / oldRate);
            item.Duration = (long)Math.Round(item.Duration * newRate / oldRate);
            item.LeftOffset = (long)Math.Round(item.LeftOffset * newRate / oldRate);
            item.RightOffset = (long)Math.Round(item.RightOffset * newRate / oldRate);
            item.FrameRate = newRate;
        }

        /// <summary>
        /// Locks every track but the main video track while exporting several movies.
        /// </summary>
        public void LockTrackForMultiExport(bool locked)
        {
            foreach (Track track in _tracks)
            {
                if (track != MainVideoTrack)
                {
                    track.IsItemsLocked = locked;
                }
            }
        }

        /// <summary>
        /// Tells the views the tracks' locks changed.
        /// </summary>
        public void NotifyLockEnabled()
        {
            NotifyPropertyChanged("IsLockEnabled");
        }

        public History UndoHistory { get; set; }

        public MovieMode MovieMode { get; set; }

        /// <summary>
        /// Play head position in frames.
        /// </summary>
        public long CurrentTime
        {
            get { return _currentTime; }
            set
            {
                if (_currentTime != value)
                {
                    _currentTime = value;
                    NotifyPropertyChanged("CurrentTime");
                }
            }
        }

        /// <summary>
        /// The movie ends with its last item.
        /// </summary>
        public long Duration
        {
            get
            {
                long end = 0;
                foreach (Track track in _tracks)
                {
                    foreach (VisualItem item in track.Items)
                    {
                        if (item.EndTime > end)
                        {
                            end = item.EndTime;
                        }
                    }
                }
                return end;
            }
        }

        /// <summary>
        /// Puts the track at the index (at the end past the last track).
        /// </summary>
        public void AddTrack(Track track, int index)
        {
            track.Parent = this;
            _tracks.Insert(System.Math.Max(0, System.Math.Min(index, _tracks.Count)), track);
        }

        /// <summary>
        /// Adds a video track (with its own audio track) and/or an audio track. The effect track
        /// stays first and the music and narration tracks last: a video track goes on top, under
        /// the effect track; an audio track comes as the audio half of a video track just above the
        /// music.
        /// </summary>
        public void AddTrack(bool video, bool audio)
        {
            if (video)
            {
                VideoTrack videoTrack = new VideoTrack();
                AddTrack(videoTrack, System.Linq.Enumerable.Count(System.Linq.Enumerable.TakeWhile(_tracks, t => t is EffectTrack)));
                if (audio)
                {
                    videoTrack.AudioTrack = new AudioTrack();
                }
            }
            else if (audio)
            {
                VideoTrack pair = new VideoTrack();
                AddTrack(pair, NarrationTrack == null ? _tracks.Count : _tracks.Count - 2);
                pair.AudioTrack = new AudioTrack();
            }
        }

        public void AddTrack(Track track)
        {
            track.Parent = this;
            _tracks.Add(track);
        }

        public int GetFirstNonEmptyVideoTrackIndex()
        {
            int index = 0;
            foreach (Track track in _tracks)
            {
                if (track is VideoTrack)
                {
                    if (track.Items.Count > 0)
                    {
                        return index;
                    }
                    index++;
                }
            }
            return -1;
        }

        #region Movie theme

        public string AppliedMovieThemeID { get; private set; }

        public bool HasMovieThemeItem
        {
            get { return AppliedMovieThemeID != null; }
        }

        public string GetIntroText()
        {
            return _introText;
        }

        public string GetOutroText()
        {
            return _outroText;
        }

        public void SetIntroOutroText(string intro, string outro)
        {
            _introText = intro;
            _outroText = outro;
        }

        public void ApplyMovieTheme(MWTemplate template)
        {
            AppliedMovieThemeID = template != null ? template.ID : null;
            NotifyPropertyChanged("AppliedMovieThemeID");
        }

        public void ReplaceMovieTheme(MWTemplate template)
        {
            ApplyMovieTheme(template);
        }

        /// <summary>
        /// The scene detector is not installed: the operation finds no scenes and reports that it
        /// has finished.
        /// </summary>
        public MWSceneDetectionOperation DoSceneDetectionAsync(Action completed)
        {
            MWSceneDetectionOperation operation = new MWSceneDetectionOperation();
            if (completed != null)
            {
                completed();
            }
            return operation;
        }

        #endregion
    }
}
