using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Runs a preview player (PttMediaPlayback) on a thread of its own: Play starts a new player
    /// for a source, the other calls go to the running player. When the player can't be made (it
    /// is not installed), the controller gets the error.
    /// </summary>
    internal class PlaybackThread : IDisposable
    {
        private readonly GenericPlaybackController _owner;
        private PttMediaPlayback _playback;

        public PlaybackThread(GenericPlaybackController owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Continues a paused preview.
        /// </summary>
        public void Play()
        {
            CallThreadSafe(playback => playback.BeginPlay());
            _owner.IsPaused = false;
        }

        public void Pause()
        {
            CallThreadSafe(playback => playback.BeginPause());
            _owner.IsPaused = true;
        }

        /// <summary>
        /// Starts a new player for the source (the running one is ended).
        /// </summary>
        public void Play(UriWithSetupCallback source, string sourceType, TimeSpan position, bool startPaused, int rotate, bool hardwareAcceleration)
        {
            Stop();
            MediaPlayerSetupEventArgs setup = new MediaPlayerSetupEventArgs
            {
                Source = source,
                SourceType = sourceType,
                StartPosition = position,
                IsPaused = startPaused,
                VideoRotation = rotate,
                HardwareAcceleration = hardwareAcceleration,
                Volume = GenericPlaybackController._volume,
                Mute = GenericPlaybackController._isMuted,
                TargetType = _owner.RenderingType,
            };
            _owner.ErrorMessage = string.Empty;
            _owner.OnSourceLoaded();
            Thread thread = new Thread(() => Run(setup)) { IsBackground = true, Name = "PlaybackThread" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        private void Run(MediaPlayerSetupEventArgs setup)
        {
            try
            {
                PttMediaPlayback playback = new PttMediaPlayback();
                _playback = playback;
                playback.Setup(setup);
                _owner.IsPaused = setup.IsPaused;
                playback.Run();
            }
            catch (COMException ex)
            {
                _playback = null;
                _owner.ErrorMessage = ex.Message;
            }
            catch (InvalidOperationException ex)
            {
                _playback = null;
                _owner.ErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Hands the running player to the action (nothing when none runs).
        /// </summary>
        public void CallThreadSafe(Action<PttMediaPlayback> action)
        {
            PttMediaPlayback playback = _playback;
            if (playback != null)
            {
                action(playback);
            }
        }

        public void Stop()
        {
            PttMediaPlayback playback = Interlocked.Exchange(ref _playback, null);
            if (playback != null)
            {
                playback.BeginDispose();
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
