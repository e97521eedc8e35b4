/*
 * Contracts for the media tree the program works on. Every node is an IItem linked to its parent,
 * first child and siblings, and the IEnumerableItem extensions walk those links. Media nodes add
 * duration, trim and crop, and sources, stream containers, streams and DVD categories build on
 * them. Encoder settings reach a source through SetEncoderProfile. Items raise property change
 * notifications and are disposable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Ellemex.License;
using Ellemex.Recode.CommonContracts.Encoding;

namespace Ellemex.Recode.CommonContracts
{
    public interface IItem : INotifyPropertyChanged, IDisposable
    {
        String Name { get; set; }
        long Size { get; }
        IItem Next { get; }
        IItem Parent { get; }
        IItem Previous { get; }
        IItem FirstChild { get; }
        int Index { get; set; }
        bool CanSetName { get; }
        bool Enabled { get; set; }
        bool CanChangeEnabled { get; }
        void EnableAll(bool bEnable);
        bool IsRoot { get; }
        String UniqueId { get; }
        IEnumerable<IItem> Children { get; }
    }

    public interface IMediaItem : IItem
    {
        /// <summary>
        /// TrimRange.GetTrimmedDuration reads its argument as milliseconds, so a Duration passed to
        /// it must be in that unit.
        /// </summary>
        long Duration { get; }
        TrimRange Trim { get; set; }
        int Rotate { get; set; }
        /// <summary>
        /// Crop holds the edges in use, and GetAutoDetectedCrop returns a separately detected
        /// rectangle. CropMode chooses between custom and automatic.
        /// </summary>
        CropRect Crop { get; set; }
        CropRect GetAutoDetectedCrop();
        CropAspectRatio CropAspect { get; set; }
        CropMode CropMode { get; set; }
        bool IsSpliteByChapter { get; set; }
    }

    public interface IAudioStream : IMediaItem
    {
        int BitRate { get; }
        int Channels { get; }
        int SampleRate { get; }
        AudioEncoding Format { get; }
        AudioExtension Extension { get; }
        String Language { get; }
        String TwoLetterLC { get; }
        int InternalIndex { get; }
        /// <summary>
        /// The type comes from the license namespace and ties each audio and video stream to a
        /// license limitation id.
        /// </summary>
        LicenseLimitationId LicenseLimitation { get; }
    }

    public interface ICompressableItem : IItem
    {
        double Quality { get; set; }
        bool CanSetQuality { get; }
        bool IsCompressable { get; }
        double MinQuality { get; }
        double MaxQuality { get; }
        long CompressedSize { get; }
        double CompressionRatio { get; }
    }

    public interface IDvdCategory : ICompressableItem
    {
        DvdCategoryType Type { get; }
    }

    public interface IMediaSource : IMediaItem
    {
        MediaSourceType SourceType { get; }
        Uri Uri { get; }
        Bitmap Thumbnail { get; }
        void UpdateEstimatedSize();
        /// <summary>
        /// Takes the whole container, whose indexer can map each item to its own encoder.
        /// </summary>
        void SetEncoderProfile(IEncoderContainer encoderContainer);
        bool IsAudioOnly { get; set; }
        /// <summary>
        /// The same name is declared on ICompressableItem, so a class that implements both
        /// interfaces satisfies both with one property.
        /// </summary>
        long CompressedSize { get; }
        TimeSpan TargetDuration { get; }
        IStreamContainer MainTitle { get; }
    }

    public interface IDvdMediaSource : IMediaSource
    {
        /// <summary>
        /// One category for each of the DvdCategoryType values Menus, MainMovies and Extras.
        /// </summary>
        IDvdCategory Menus { get; }
        IDvdCategory MainMovies { get; }
        IDvdCategory Extras { get; }
    }

    public interface IDvdMenuLanguageUnit : ICompressableItem
    {
        String Language { get; }
    }

    public interface IImportPreviewChange
    {
        event PreviewDelegate ImportPreviewChange;
    }

    public interface IImportProgressChange
    {
        event EventHandlerProgress ImportProgressChange;
    }

    public interface IStreamContainer : IMediaItem
    {
        IEnumerable<IAudioStream> AudioStreams { get; }
        IEnumerable<IVideoStream> VideoStreams { get; }
        IEnumerable<ISubtitleStream> SubtitleStreams { get; }
    }

    public interface ISubtitleStream : IMediaItem
    {
        String Language { get; }
        String TwoLetterLC { get; }
        SubtitleExtension Extension { get; }
        int InternalIndex { get; }
    }

    public interface IVideoStream : IMediaItem
    {
        int BitRate { get; }
        double FrameRate { get; }
        Resolution VideoResolution { get; }
        String Codec { get; }
        VideoScanType ScanType { get; }
        double AspectRatio { get; }
        LicenseLimitationId LicenseLimitation { get; }
    }

    public interface IVolumeControl
    {
        bool Mute { get; set; }
        /// <summary>
        /// These members mirror a slider: a range from MinVolume to MaxVolume, with small and large
        /// step sizes.
        /// </summary>
        double Volume { get; set; }
        double MinVolume { get; }
        double MaxVolume { get; }
        double SmallChange { get; }
        double LargeChange { get; }
    }
}
