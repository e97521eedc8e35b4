// Stand-in for the preview engine's IPlayback: what a player of the editor offers (play, pause, stop, seek, refresh, speed and volume).

using System;
using SelleVan.Common;

namespace SelleVan.Preview.Interface
{
    public interface IPlayback
    {
        event EventHandler<PlaybackEventArgs> PlaybackEventChanged;

        double SpeedRatio { get; set; }

        double Volume { get; set; }

        void Seek(long position, bool async);

        void Play();

        void Pause();

        void Stop();

        void Refresh();
    }
}
