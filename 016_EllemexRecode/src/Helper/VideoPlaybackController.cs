/*
 * Video playback controller on top of the base playback controller: it fixes a three-step speed
 * cycle and hides skip buttons. Play either resumes a paused item or starts a new playback, whose
 * setup callback reapplies the chosen audio track and subtitle. Track and subtitle changes go
 * through the player's thread-safe call.
 */
namespace Ellemex.Recode.Helper
{
    using System;
    using System.Collections.Generic;
    using Ellemex.Recode.CommonContracts;

    public sealed class VideoPlaybackController : GenericPlaybackController
    {
        public VideoPlaybackController(RenderingTargetType renderingType = RenderingTargetType.WinHandle) : base(renderingType)
        {
        }

        protected override IEnumerable<double> SpeedCycle
        {
            get { return new double[] { -3.0, 1.0, 3.0 }; }
        }

        public override bool AllowSkipButtons
        {
            get { return false; }
        }

        public override void Play(IMediaSource item, int rotate)
        {
            // If SetItem returns false, nothing is started or resumed.
            if (!SetItem(item))
            {
                return;
            }

            // Resuming happens only when the player is paused on the same source; otherwise
            // playback restarts from Position.
            if (IsPaused && currentSource == CurrentItem)
            {
                MediaPlayer.Play();
            }
            else
            {
                UriWithSetupCallback.OnPlayerSetup postStartCallback = (mediaPlayer) =>
                {
                    // The callback applies an audio track only when its index is above zero, and
                    // stores it in _currentAudioIndex first.
                    if (CurrentAudioTrack != null && CurrentAudioTrack.InternalIndex > 0)
                    {
                        _currentAudioIndex = CurrentAudioTrack.InternalIndex;
                        mediaPlayer.TrySelectVideoLanguage(_currentAudioIndex);
                    }
                    if (CurrentSubtitle != null)
                    {
                        ChangeSubtitle();
                    }
                };
                UriWithSetupCallback sourceUri = new UriWithSetupCallback(currentSource.Uri.LocalPath,
                                                                          null, postStartCallback);
                MediaPlayer.Play(sourceUri, "NMPC.SourceType.File..{33E82F21-E596-4dce-B21E-9E6E38DCE7A9}",
                                 Position, StartPaused, rotate, true);
            }
        }

        protected override void ChangeAudioTrack()
        {
            if (CurrentAudioTrack != null)
            {
                _currentAudioIndex = CurrentAudioTrack.InternalIndex;
                MediaPlayer.CallThreadSafe(thread =>
                {
                    // The lambda reads the field when it runs, so a later assignment before
                    // execution wins.
                    thread.BeginSelectVideoLanguage(_currentAudioIndex);
                });
            }
        }

        protected override void ChangeSubtitle()
        {
            // With no subtitle chosen, -1 is passed to SelectSubtitle.
            int index = CurrentSubtitle != null ? CurrentSubtitle.InternalIndex : -1;
            MediaPlayer.CallThreadSafe(thread =>
            {
                thread.SelectSubtitle(index);
            });
        }
    }
}
