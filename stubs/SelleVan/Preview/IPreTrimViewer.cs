// Stand-in for the preview's IPreTrimViewer: a player that shows a pre-trim range (open a clip or picture, play, pause,
// seek in 100-ns units, speed, mute) in a native window, and reports what happens through StateUpdated.

using System;
using SelleVan.Assets.Interface;
using SelleVan.Common;

namespace SelleVan.Preview.Interface
{
    public interface IPreTrimViewer : IDisposable
    {
        event EventHandler<PlaybackEventArgs> StateUpdated;

        IntPtr PreviewHWnd { get; set; }

        bool SetWindowSize(int width, int height);

        bool OpenMovie(string fileName);

        bool OpenMovie(string fileName, AssetType mediaType);

        bool OpenImage(string fileName);

        /// <summary>
        /// Opens a video with a separate audio file.
        /// </summary>
        bool Open(string fileName, string audioFileName);

        bool PlayMovie();

        bool PauseMovie();

        bool StopMovie();

        bool SetMute(bool mute);

        bool SetCurrentPosition(long position);

        double GetCurrentPlaySpeed();

        void SetPlaySpeed(double speed);

        void RepaintVideo(IntPtr hwnd, IntPtr hdc);
    }
}
