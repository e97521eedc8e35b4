using System;
using System.Windows;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Everything the preview player is set up with: the source and its kind, where to draw, and
    /// the start position and playback settings.
    /// </summary>
    public class MediaPlayerSetupEventArgs : EventArgs
    {
        public Uri Source { get; set; }
        public string SourceType { get; set; }
        public RenderingTargetType TargetType { get; set; }
        public IntPtr TargetWindow { get; set; }
        public IntPtr WindowHandle { get; set; }
        public Size DisplayArea { get; set; }
        public string RenderingMode { get; set; }
        public string VideoRenderer { get; set; }
        public string DefaultAudioTrackName { get; set; }
        public TimeSpan StartPosition { get; set; }
        public bool IsPaused { get; set; }
        public int VideoRotation { get; set; }
        public double Volume { get; set; }
        public bool Mute { get; set; }
        public bool HardwareAcceleration { get; set; }
        public int AudioOutputMode { get; set; }
        public int CompressionLevel { get; set; }
        public int DynamicRangeControl { get; set; }
        public bool IsAudioPostProcessingDisabled { get; set; }
        public bool IsAutoColorEnabled { get; set; }
        public bool IsFrameRateOptimizationEnabled { get; set; }
        public bool IsHighDefUpscaleEnabled { get; set; }
    }
}
