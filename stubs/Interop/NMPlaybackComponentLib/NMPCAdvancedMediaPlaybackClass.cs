// Stand-in for the NMPlaybackComponent COM type library (the preview player): the player class; the player is not installed, so creating it fails as an unregistered COM class does.
namespace NMPlaybackComponentLib
{
    using System;
    using System.Windows;

    public class NMPCAdvancedMediaPlaybackClass
    {
        public NMPCAdvancedMediaPlaybackClass()
        {
            // Construction always throws here, so this type never yields an instance and none of
            // the members below can run, unlike an interop class of a registered COM type library,
            // whose constructor creates the player's COM object.
            throw NotInstalled.Error();
        }

        public void CreateContentHandler(INMPCMediaSource source, INMPCMediaTarget target) { throw NotInstalled.Error(); }
        public void EndSetup() { throw NotInstalled.Error(); }
        public void Shutdown() { throw NotInstalled.Error(); }
        public bool RunControlInterface<T>(Action<T> action) where T : class { throw NotInstalled.Error(); }
        public bool RunControlInterface<T>(Func<T, bool> function) where T : class { throw NotInstalled.Error(); }
        public bool RunSetupInterface<T>(Action<T> action) where T : class { throw NotInstalled.Error(); }
        public bool CanRotateVideo() { throw NotInstalled.Error(); }
        public bool FrameStepGoForward() { throw NotInstalled.Error(); }
        public bool FrameStepGoBackward() { throw NotInstalled.Error(); }
        public TimeSpan GetPosition() { throw NotInstalled.Error(); }
        public bool IsPaused() { throw NotInstalled.Error(); }
        public void Seek(TimeSpan position) { throw NotInstalled.Error(); }
        public void SetAudioOutputMode(int mode) { throw NotInstalled.Error(); }
        public void SetAudioPostProcessing(bool disabled) { throw NotInstalled.Error(); }
        public void SetDisplayArea(Size size) { throw NotInstalled.Error(); }
        public void SetDynamicRangeControl(int mode, int compressionLevel) { throw NotInstalled.Error(); }
        public void SetMute(bool mute) { throw NotInstalled.Error(); }
        public void SetSmartColor(bool enabled) { throw NotInstalled.Error(); }
        public void SetSmartSharpen(bool enabled) { throw NotInstalled.Error(); }
        public void SetVideoRenderer(string renderer) { throw NotInstalled.Error(); }
        public void SetVideoRotation(int angle) { throw NotInstalled.Error(); }
        public void SetVolume(double volume) { throw NotInstalled.Error(); }
        public bool TryEnableSmartColor() { throw NotInstalled.Error(); }
        public bool TryEnableSmartResize() { throw NotInstalled.Error(); }
        public bool TryEnableSmartSharpen() { throw NotInstalled.Error(); }
        public bool TryPlay() { throw NotInstalled.Error(); }
        public bool TryStop() { throw NotInstalled.Error(); }
        public bool TrySelectVideoLanguage(int index) { throw NotInstalled.Error(); }
        public bool TrySetFrameRateOptimization(bool enabled) { throw NotInstalled.Error(); }
        public bool TrySetHardwareAcceleration(bool enabled) { throw NotInstalled.Error(); }
        public bool TrySetPlaybackSpeedTo(double speed) { throw NotInstalled.Error(); }
    }
}
