/*
 * Contracts an encoder profile exposes for inspection and editing. An encoder has one video part
 * and indexed audio parts, and every setting is an IEncoderProperty. Each property reports whether
 * it is supported and whether it is read-only, and describes which values it accepts. Callers get
 * an encoder per media item from an IEncoderContainer, check a value with SupportsValue or set it
 * with SetValueIfSupported, and read it back through Value.
 */
using System;
using System.Collections.Generic;

namespace Ellemex.Recode.CommonContracts.Encoding
{
    public interface IAudioEncoder
    {
        IEncoderProperty<int> Bitrate { get; }
        IEncoderProperty<BitrateMode> BitrateMode { get; }
        IEncoderProperty<int> SampleRate { get; }
        IEncoderProperty<int> BitsPerSample { get; }
        IEncoderProperty<AudioChannel> Channels { get; }
        IEncoderProperty<AudioEncoding> Encoding { get; }
        IEncoderProperty<double> Quality { get; }
        IEncoderProperty<double> Compression { get; }
        IEncoderProperty<double> AmpFactor { get; }
        IEncoderProperty<bool> Passthrough { get; }
    }

    public interface IEncoder
    {
        String ProfileGUID { get; }
        String EncoderType { get; }
        IVideoEncoder Video { get; }
        IAudioEncoder FirstAudio { get; }
        /// <summary>
        /// Audio streams are addressed by index, and MaxAudioStreamsSupported gives how many the
        /// encoder can hold.
        /// </summary>
        IAudioEncoder Audio(int index);
        IEncoderProperty<long> TargetSize { get; }
        int MaxAudioStreamsSupported { get; }
        /// <summary>
        /// When called with no argument, extended defaults to true, so the detailed dump is the
        /// default.
        /// </summary>
        String DumpSettings(bool extended = true);
    }

    public interface IEncoderContainer
    {
        /// <summary>
        /// Encoders are looked up per media item, so different items can resolve to different
        /// encoders. Default is the one not tied to an item.
        /// </summary>
        IEncoder this[IItem mediaItem] { get; }
        IEncoder Default { get; }
    }

    /// <summary>
    /// Restriction tells which of SupportedValues and SupportedRange describes the accepted values.
    /// RangeHelpers.IsValueInRange checks a value against SupportedRange for int, long and double.
    /// The bool result of SetValueIfSupported tells the caller whether the value was taken.
    /// </summary>
    public interface IEncoderProperty<T>
    {
        T Value { get; set; }
        bool SupportsValue(T value);
        bool SetValueIfSupported(T value);
        bool IsSupported { get; }
        bool IsReadOnly { get; }
        PropertyRestriction Restriction { get; }
        SupportedValueRange<T> SupportedRange { get; }
        IEnumerable<T> SupportedValues { get; }
    }

    public interface IVideoEncoder
    {
        bool SupportsHardwareAcceleration { get; }
        IEncoderProperty<int> Width { get; }
        IEncoderProperty<int> Height { get; }
        IEncoderProperty<double> Framerate { get; }
        IEncoderProperty<double> Quality { get; }
        IEncoderProperty<Deinterlacing> Deinterlacing { get; }
        IEncoderProperty<AspectSelection> AspectRatio { get; }
        IEncoderProperty<EncodingPassValues> EncodingPass { get; }
        IEncoderProperty<ResizingMethod> ResizingMethod { get; }
        IEncoderProperty<VideoEncoding> Encoding { get; }
        IEncoderProperty<int> Bitrate { get; }
        IEncoderProperty<BitrateMode> BitrateMode { get; }
        IEncoderProperty<bool> SquarePixelsOnly { get; }
        IEncoderProperty<VideoSignalType> SignalType { get; }
        IEncoderProperty<int> MaxReferenceFrames { get; }
        IEncoderProperty<int> MaxKeyframeInterval { get; }
        IEncoderProperty<int> UMotionVectors { get; }
        IEncoderProperty<int> Deblocking { get; }
        IEncoderProperty<int> DeblockingStrength { get; }
        IEncoderProperty<int> FourMotionVectorsPM { get; }
        IEncoderProperty<int> BidirectPrediction { get; }
        IEncoderProperty<int> MaxConsBFrames { get; }
        IEncoderProperty<int> Cabac { get; }
        IEncoderProperty<int> WPrediction { get; }
        IEncoderProperty<int> InterlacedEnc { get; }
        IEncoderProperty<int> QuaterPixelPrecision { get; }
        IEncoderProperty<int> GMotionCompensation { get; }
        IEncoderProperty<int> Transform8x8 { get; }
        IEncoderProperty<int> PictureLevel { get; }
        IEncoderProperty<int> MacroblockLevel { get; }
        /// <summary>
        /// Subtitle stream capacity sits on the video part, whereas audio capacity sits on
        /// IEncoder.
        /// </summary>
        int MaxSubtitleStreamsSupported { get; }
    }
}
