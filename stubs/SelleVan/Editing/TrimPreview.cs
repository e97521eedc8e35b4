// Stand-in for the editing engine's TrimPreview, the native pre-trim player. The renderer is absent here: opening a clip
// fails and reports MediaFailed; play/pause/seek answer false. The window and speed are kept as set.

using System;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Preview.Interface;

namespace SelleVan.Editing
{
    /// <summary>
    /// Answers calls as a player with no decoder: each open raises StateUpdated with MediaFailed if
    /// a handler is attached and returns false, SetWindowSize and SetMute return true only until
    /// Dispose, and any speed is stored unchecked.
    /// </summary>
    public class TrimPreview : IPreTrimViewer
    {
        private double _playSpeed = 1.0;
        private bool _isDisposed;

        public event EventHandler<PlaybackEventArgs> StateUpdated;

        public IntPtr PreviewHWnd { get; set; }

        public bool SetWindowSize(int width, int height)
        {
            return !_isDisposed;
        }

        public bool OpenMovie(string fileName)
        {
            return OpenMovie(fileName, AssetType.Video);
        }

        public bool OpenMovie(string fileName, AssetType mediaType)
        {
            return Fail(fileName);
        }

        public bool OpenImage(string fileName)
        {
            return Fail(fileName);
        }

        public bool Open(string fileName, string audioFileName)
        {
            return Fail(fileName);
        }

        public bool PlayMovie()
        {
            return false;
        }

        public bool PauseMovie()
        {
            return false;
        }

        public bool StopMovie()
        {
            return false;
        }

        public bool SetMute(bool mute)
        {
            return !_isDisposed;
        }

        public bool SetCurrentPosition(long position)
        {
            return false;
        }

        public double GetCurrentPlaySpeed()
        {
            return _playSpeed;
        }

        public void SetPlaySpeed(double speed)
        {
            _playSpeed = speed;
        }

        public void RepaintVideo(IntPtr hwnd, IntPtr hdc)
        {
        }

        public void Dispose()
        {
            _isDisposed = true;
        }

        private bool Fail(string fileName)
        {
            EventHandler<PlaybackEventArgs> handler = StateUpdated;
            if (handler != null)
            {
                handler(this, new PlaybackEventArgs(PlaybackEvent.MediaFailed, fileName));
            }
            return false;
        }
    }
}
