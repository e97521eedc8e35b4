/*
 * Holds the trim range of one media clip as frame numbers and keeps it consistent. The mark and
 * play-head setters clamp so that 0 ≤ MarkIn ≤ MarkOut ≤ TotalFrameCount, and raise
 * PropertyChanged only when the value actually changes. Both constructors pick the frame rate and
 * the media duration, then hand everything to Initialize, which converts the duration to a frame
 * count and fixes the starting range. The playback methods only move the play head, the shuttle
 * factor or the playback state and report these through notifications.
 */
using System;
using System.ComponentModel;
using SelleVan.Common;
using SelleVan.Assets.Interface;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// State of the trim dialogs (PreTrimDlg, SubtitleTrimDlg): the in and out points, the play
    /// head and the zoom of the trim bar, all in frames of TimelineFrameRate. The dialog's player
    /// reports its state and position here; the dialog reads the result back from MarkIn and MarkOut.
    /// </summary>
    public class PreTrimViewModel : INotifyPropertyChanged, IDisposable
    {
        private long _markIn;
        private long _markOut;
        private long _virtualMarkIn;
        private long _virtualMarkOut;
        private long _currentTime;
        private long _totalFrameCount;
        private double _zoom;
        private double _minZoom;
        private double _zoomBarValue = -1;
        /// <summary>
        /// Set by Shuttle and reset to 0 by Pause; changing it raises no notification.
        /// </summary>
        private double _shuttleFactor;
        private PlaybackState _playbackState = PlaybackState.Stopped;
        private PreTrimCutType _trimCutType = PreTrimCutType.Unknown;
        private bool _separateDisplayArea;
        private bool _isVirtualMarkRegionEnabled;

        public event PropertyChangedEventHandler PropertyChanged;

        #region Constructors

        /// <summary>
        /// Trims a library asset; markIn and markOut are frames of the asset's own rate.
        /// </summary>
        public PreTrimViewModel(AssetId assetID, PreTrimType type, PreTrimPlace place, bool isSubClip, long markIn, long markOut)
        {
            MediaAsset = assetID.MediaAsset;
            // Uses the timeline rate by default, which requires a current solution. A video asset
            // with a known rate of its own uses that rate instead, so the marks count the asset's
            // own frames, for example 25ths of a second for 25 fps footage in a 30 fps project.
            TimelineFrameRate = EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
            if (type == PreTrimType.Video && MediaAsset.FrameRate.DoubleValue > 0)
            {
                TimelineFrameRate = MediaAsset.FrameRate.DoubleValue;
            }

            Initialize(type, place, MediaAsset.FullName, MediaAsset.MediaDuration, markIn, markOut);
            // Offers the sub-clip button only for an asset that is not already a sub-clip, and
            // never when trimming subtitles.
            IsMakeSubClipBtnVisible = !isSubClip && type != PreTrimType.Subtitle;
        }

        /// <summary>
        /// Trims a clip on the timeline; markIn and markOut are frames of the source.
        /// </summary>
        public PreTrimViewModel(VisualItem item, PreTrimType type, PreTrimPlace place, long markIn, long markOut)
        {
            MediaAsset = item.AssetID.MediaAsset;
            TimelineFrameRate = EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
            // A timeline item may have no library asset; its length then comes from its native
            // frame count converted at the timeline rate.
            long mediaDuration = MediaAsset != null
                ? MediaAsset.MediaDuration
                : RefTime.FrameCountToDuration(item.NativeMediaDuration, TimelineFrameRate);
            Initialize(type, place, MediaAsset != null ? MediaAsset.FullName : string.Empty, mediaDuration, markIn, markOut);
            // Only a trim on the timeline can run into the next clip, so only that place arms the
            // overlap warning.
            ShouldPopWarning = place == PreTrimPlace.Timeline;
        }

        private void Initialize(PreTrimType type, PreTrimPlace place, string filePath, long mediaDuration, long markIn, long markOut)
        {
            TrimType = type;
            TrimedType = type;
            Place = place;
            FilePath = filePath;
            SpeedRatio = 1.0;
            MaxInterval = -1;
            TotalDuration = mediaDuration;
            // Widens the frame count to markOut so a stored out point past the measured media end
            // stays reachable; for example, 480 frames of media and markOut 500 give 500.
            _totalFrameCount = RefTime.DurationToFrameCount(mediaDuration, TimelineFrameRate);
            if (_totalFrameCount < markOut)
            {
                _totalFrameCount = markOut;
            }
            // Raises negative marks to 0 and moves an out point that lies before the in point onto
            // it, so (10, 3) becomes (10, 10). The virtual marks and the play head start on the
            // same values.
            _markIn = _virtualMarkIn = Math.Max(0, markIn);
            _markOut = _virtualMarkOut = Math.Max(_markIn, markOut);
            _currentTime = _markIn;
        }

        #endregion

        #region Properties

        public IMediaAsset MediaAsset { get; private set; }

        public PreTrimType TrimType { get; private set; }

        public PreTrimType TrimedType { get; private set; }

        public PreTrimPlace Place { get; private set; }

        public string FilePath { get; private set; }

        public double TimelineFrameRate { get; private set; }

        public double SpeedRatio { get; set; }

        public int AudioStreamIndex { get; set; }

        public bool IsSeamlessMusic { get; set; }

        public FrameStruct VideoFrameStruct { get; set; }

        public bool IsMakeSubClipBtnVisible { get; set; }

        /// <summary>
        /// Frames to the next clip on the track, or -1 when none follows.
        /// </summary>
        public long MaxInterval { get; set; }

        /// <summary>
        /// Length of the media as a duration; the out point cannot pass it.
        /// </summary>
        public long TotalDuration { get; set; }

        public double TimebarOffset { get; set; }

        /// <summary>
        /// A timeline trim asks how to treat the following clips when the new length runs into the
        /// next clip.
        /// </summary>
        public bool ShouldPopWarning
        {
            // Warns only when armed, when a next clip exists (MaxInterval is not -1), and when the
            // range is longer than the gap, for example a gap of 50 frames and a length of 60.
            get { return _shouldPopWarning && MaxInterval >= 0 && Length > MaxInterval; }
            private set { _shouldPopWarning = value; }
        }
        private bool _shouldPopWarning;

        public PreTrimCutType TrimCutType
        {
            get { return _trimCutType; }
            set { _trimCutType = value; }
        }

        public long TotalFrameCount
        {
            get { return _totalFrameCount; }
        }

        public long Length
        {
            get { return _markOut - _markIn; }
        }

        public long MarkIn
        {
            get { return _markIn; }
            set
            {
                // The in point cannot pass the current out point, so moving a range to the right
                // must set MarkOut first: with 10..20, setting MarkIn to 30 first stops it at 20.
                long v = Clamp(value, 0, _markOut);
                if (v != _markIn)
                {
                    _markIn = v;
                    OnPropertyChanged("MarkIn");
                    OnPropertyChanged("Length");
                }
            }
        }

        public long MarkOut
        {
            get { return _markOut; }
            set
            {
                // Keeps the out point between the in point and the last frame; Length is notified
                // too because it is derived from both marks.
                long v = Clamp(value, _markIn, _totalFrameCount);
                if (v != _markOut)
                {
                    _markOut = v;
                    OnPropertyChanged("MarkOut");
                    OnPropertyChanged("Length");
                }
            }
        }

        public long VirtualMarkIn
        {
            get { return _virtualMarkIn; }
            set
            {
                // Virtual marks are only kept within the media; they are not checked against each
                // other or against the real marks.
                _virtualMarkIn = Clamp(value, 0, _totalFrameCount);
                OnPropertyChanged("VirtualMarkIn");
            }
        }

        public long VirtualMarkOut
        {
            get { return _virtualMarkOut; }
            set
            {
                _virtualMarkOut = Clamp(value, 0, _totalFrameCount);
                OnPropertyChanged("VirtualMarkOut");
            }
        }

        public bool IsVirtualMarkRegionEnabled
        {
            get { return _isVirtualMarkRegionEnabled; }
            set
            {
                _isVirtualMarkRegionEnabled = value;
                OnPropertyChanged("IsVirtualMarkRegionEnabled");
            }
        }

        public bool SeparateDisplayArea
        {
            get { return _separateDisplayArea; }
            set
            {
                _separateDisplayArea = value;
                OnPropertyChanged("SeparateDisplayArea");
            }
        }

        public long CurrentTime
        {
            get { return _currentTime; }
            set
            {
                // Seeks beyond either end stop at 0 or at TotalFrameCount, and an unchanged frame
                // raises no notification.
                long v = Clamp(value, 0, _totalFrameCount);
                if (v != _currentTime)
                {
                    _currentTime = v;
                    OnPropertyChanged("CurrentTime");
                }
            }
        }

        public PlaybackState PlaybackState
        {
            get { return _playbackState; }
            set
            {
                if (value != _playbackState)
                {
                    _playbackState = value;
                    OnPropertyChanged("PlaybackState");
                }
            }
        }

        /// <summary>
        /// Zoom of the trim bar as a power of two; it never goes below MinZoom.
        /// </summary>
        public double Zoom
        {
            get { return _zoom; }
            set
            {
                // The floor is applied only in this setter; changing MinZoom later does not move a
                // Zoom that was already set below it.
                double v = Math.Max(value, _minZoom);
                if (v != _zoom)
                {
                    _zoom = v;
                    OnPropertyChanged("Zoom");
                }
            }
        }

        public double MinZoom
        {
            get { return _minZoom; }
            set
            {
                _minZoom = value;
                OnPropertyChanged("MinZoom");
            }
        }

        /// <summary>
        /// -1 until the bar has been measured once.
        /// </summary>
        public double ZoomBarValue
        {
            get { return _zoomBarValue; }
            set
            {
                _zoomBarValue = value;
                OnPropertyChanged("ZoomBarValue");
            }
        }

        public double ShuttleFactor
        {
            get { return _shuttleFactor; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts with the whole media fitted into the bar.
        /// </summary>
        public void InitZoomRatio()
        {
            ZoomBarValue = 0;
            // If Zoom already equals MinZoom, no change notification follows, because the setter
            // skips equal values.
            Zoom = _minZoom;
        }

        public void ContentRendered()
        {
            // Raises the mark and play-head notifications again so that bindings of the now-drawn
            // view read the values set during construction.
            OnPropertyChanged("MarkIn");
            OnPropertyChanged("MarkOut");
            OnPropertyChanged("CurrentTime");
        }

        public void PreviewFrame(long frame)
        {
            CurrentTime = frame;
        }

        public void PreTrimItemPreview()
        {
            // Starts the preview from the in point: the play head moves first, then the state
            // turns to Running.
            CurrentTime = _markIn;
            PlaybackState = PlaybackState.Running;
        }

        public void PreTrimSeek(long delta)
        {
            // Relative seek, clamped by CurrentTime; for example, a delta of -100 from frame 30
            // lands on 0.
            CurrentTime = _currentTime + delta;
        }

        public void Pause()
        {
            // Clears the shuttle factor before changing the state, so a listener reacting to
            // Paused already sees a factor of 0.
            _shuttleFactor = 0;
            PlaybackState = PlaybackState.Paused;
        }

        public void Shuttle(double factor)
        {
            _shuttleFactor = factor;
            // A factor of 0 counts as a pause; any other factor sets Running and stays readable
            // through ShuttleFactor.
            PlaybackState = factor == 0 ? PlaybackState.Paused : PlaybackState.Running;
        }

        public void FinishShuttle()
        {
            Pause();
        }

        public void DoPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        public void Dispose()
        {
            // Drops all subscribers, so the view model keeps no more references to the objects
            // that listened to it.
            PropertyChanged = null;
        }

        private static long Clamp(long value, long min, long max)
        {
            if (max < min)
            {
                // An inverted range collapses to its minimum, so Clamp(5, 10, 3) returns 10; this
                // pins MarkOut to MarkIn when the frame count lies below the in point.
                max = min;
            }
            return value < min ? min : (value > max ? max : value);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copies the handler to a local first, so a subscriber removed between the null check
            // and the call cannot cause a call on null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
