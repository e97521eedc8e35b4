using System;
using System.Collections.Generic;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Encoding;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Base of the preview players: what is played (the media source, its audio track and
    /// subtitle, the title), where and how (position, paused, rotation), and the player thread
    /// that plays it. The volume and mute setting are shared by all players and kept in the
    /// options between runs.
    /// </summary>
    public abstract class GenericPlaybackController : NotifyPropertyBase, IDisposable
    {
        /// <summary>
        /// Volume of the players, 0 to 1.
        /// </summary>
        public static double _volume = 0.5;

        public static bool _isMuted;

        protected IMediaSource currentSource;
        protected int _currentAudioIndex;

        private PlaybackThread _mediaPlayer;
        private IAudioStream _currentAudioTrack;
        private ISubtitleStream _currentSubtitle;
        private bool _isPaused;
        private string _errorMessage;

        protected GenericPlaybackController(RenderingTargetType renderingType)
        {
            RenderingType = renderingType;
        }

        public RenderingTargetType RenderingType { get; private set; }

        /// <summary>
        /// The speeds the speed button steps through.
        /// </summary>
        protected virtual IEnumerable<double> SpeedCycle
        {
            get { return new[] { 1.0 }; }
        }

        public virtual bool AllowSkipButtons
        {
            get { return true; }
        }

        /// <summary>
        /// The player thread (made on first use).
        /// </summary>
        internal PlaybackThread MediaPlayer
        {
            get { return _mediaPlayer ?? (_mediaPlayer = new PlaybackThread(this)); }
        }

        /// <summary>
        /// The source the player has loaded.
        /// </summary>
        public IMediaSource CurrentItem { get; internal set; }

        public PttItem CurrentlyPlayingTitle { get; set; }

        public TimeSpan Position { get; set; }

        public bool StartPaused { get; set; }

        public int Rotate { get; set; }

        public bool IsPaused
        {
            get { return _isPaused; }
            set
            {
                _isPaused = value;
                ReportPropertyChanged("IsPaused");
            }
        }

        /// <summary>
        /// Why the last start failed (empty when it did not).
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage ?? string.Empty; }
            internal set
            {
                _errorMessage = value;
                ReportPropertyChanged("ErrorMessage");
            }
        }

        public IAudioStream CurrentAudioTrack
        {
            get { return _currentAudioTrack; }
            set
            {
                _currentAudioTrack = value;
                ReportPropertyChanged("CurrentAudioTrack");
                ChangeAudioTrack();
            }
        }

        public ISubtitleStream CurrentSubtitle
        {
            get { return _currentSubtitle; }
            set
            {
                _currentSubtitle = value;
                ReportPropertyChanged("CurrentSubtitle");
                ChangeSubtitle();
            }
        }

        public abstract void Play(IMediaSource item, int rotate);

        /// <summary>
        /// Plays the current source again (after a change of title or track).
        /// </summary>
        public void Play()
        {
            Play(currentSource ?? CurrentItem, Rotate);
        }

        public void Pause()
        {
            MediaPlayer.Pause();
        }

        protected virtual void ChangeAudioTrack()
        {
        }

        protected virtual void ChangeSubtitle()
        {
        }

        /// <summary>
        /// Takes the item as the source to play; false when it has nothing to play.
        /// </summary>
        protected bool SetItem(IMediaSource item)
        {
            currentSource = item;
            return item != null && item.Uri != null;
        }

        /// <summary>
        /// The player has loaded the source taken by SetItem.
        /// </summary>
        internal void OnSourceLoaded()
        {
            CurrentItem = currentSource;
        }

        public void Dispose()
        {
            if (_mediaPlayer != null)
            {
                _mediaPlayer.Dispose();
                _mediaPlayer = null;
            }
        }
    }
}
