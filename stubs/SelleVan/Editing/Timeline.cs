// Stand-in for the editing engine's Timeline: the movie's tracks in order, its play head, mode and applied movie theme.

using System;
using System.Collections.Generic;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.Editing
{
    public class Timeline : SelleVan.Common.DataNode
    {
        private readonly List<Track> _tracks = new List<Track>();
        private long _currentTime;
        private string _introText;
        private string _outroText;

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

        public IList<Track> Tracks
        {
            get { return _tracks; }
        }

        public IEnumerable<Track> ReadOnlyTracks
        {
            get { return _tracks.AsReadOnly(); }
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
