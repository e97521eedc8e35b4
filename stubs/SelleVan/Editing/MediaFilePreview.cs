// Stand-in for the editing engine's MediaFilePreview: plays a media file into a window. The native renderer is not installed:
// it keeps the play range start, position and speed and reports through PlaybackEventChanged that the media failed to open.

using System;
using SelleVan.Assets.Interface;
using SelleVan.Common;

namespace SelleVan.Editing
{
    public class MediaFilePreview : IDisposable
    {
        public MediaFilePreview(bool isAudioOnly, RenderMode renderMode)
        {
        }

        public MediaFilePreview(bool isAudioOnly, PreviewRenderMode renderMode)
        {
        }

        public event EventHandler<PlaybackEventArgs> PlaybackEventChanged;

        public IntPtr PreviewHWnd { get; set; }

        public string FileName { get; private set; }

        public long MediaDuration { get; set; }

        public bool CanSeek
        {
            get { return false; }
        }

        public long PlayRangeStart { get; private set; }

        private long _currentPosition;
        private double _playSpeed = 1.0;

        /// <summary>
        /// Opens a media file of any type at a position (the frame previews): as Load with AssetType.None.
        /// </summary>
        public void Load(string fileName, long position, double frameRate, double aspectX, double aspectY, double speedRatio)
        {
            Load(fileName, position, frameRate, AssetType.None, aspectX, aspectY, speedRatio);
        }

        /// <summary>
        /// Opens a media file at a position. The renderer is absent: the file is not opened and
        /// MediaFailed is reported.
        /// </summary>
        public void Load(string fileName, long position, double frameRate, AssetType type, double aspectX, double aspectY, double speedRatio)
        {
            FileName = fileName;
            _currentPosition = position;
            _playSpeed = speedRatio;
            MediaDuration = 0;
            OnPlaybackEvent(PlaybackEvent.MediaFailed, fileName);
        }

        public void SetWindowSize(int width, int height)
        {
        }

        public void UpdateHWndPosition(int x, int y, int width, int height)
        {
            SetWindowSize(width, height);
        }

        public void SetPlayRange(long start, long end)
        {
            PlayRangeStart = start;
        }

        public void SetCurrentPosition(long position)
        {
            _currentPosition = position;
        }

        public long GetCurrentPosition()
        {
            return _currentPosition;
        }

        public void Seek(long position, bool async)
        {
            _currentPosition = position;
        }

        public void SetPlaySpeed(double speed)
        {
            _playSpeed = speed;
        }

        public double GetCurrentPlaySpeed()
        {
            return _playSpeed;
        }

        public void SetMute(bool mute)
        {
        }

        public void Play()
        {
            OnPlaybackEvent(PlaybackEvent.MediaFailed, FileName);
        }

        public void Pause()
        {
        }

        public void Stop()
        {
            _currentPosition = PlayRangeStart;
        }

        public void RepaintVideo(IntPtr hwnd, IntPtr hdc)
        {
        }

        public void DisplayModeChanged()
        {
        }

        public void Dispose()
        {
            PlaybackEventChanged = null;
        }

        protected void OnPlaybackEvent(PlaybackEvent playbackEvent, object data)
        {
            EventHandler<PlaybackEventArgs> handler = PlaybackEventChanged;
            if (handler != null)
            {
                handler(this, new PlaybackEventArgs(playbackEvent, data));
            }
        }
    }
}
