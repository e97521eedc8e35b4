using System.Collections.Generic;
using System.Linq;

namespace SelleVan.Common
{
    /// <summary>
    /// In NV solution, DeNative.dll can retrieve the metadata of media file.
    /// Use the interface to retrieve data from DeNative.dll
    /// </summary>
    public interface IMediaFile
    {
        /// <summary>
        /// File name with full path
        /// </summary>
        string FilePath { get;}
        
        /// <summary>
        /// Video mime type
        /// </summary>
        VMDMimeType MimeType { get; }

        /// <summary>
        /// the media steams collection
        /// </summary>
        IEnumerable<IMediaStream> MediaSteams { get; }
    }

    /// <summary>
    /// Kept apart from IMediaFile; a file object exposes these tags only by implementing this
    /// interface as well.
    /// </summary>
    public interface IAudioFile
    {
        string Artist { get; }

        string Album { get; }

        string Genre { get; }
    }

    public interface ISlideShowFile
    {
        IEnumerable<SlideshowSegment> SlideArray { get; }
    }

    /// <summary>
    /// Base for audio, video and image streams. Only StreamIndex is shared, so Duration,
    /// StreamFormat and BitRate are declared again on each derived interface.
    /// </summary>
    public interface IMediaStream
    {
        int StreamIndex { get; }
    }

    public interface IAudioStream : IMediaStream
    {
        VMDDuration Duration { get; }

        VMDStreamFormat StreamFormat { get; }

        VMDSamplingRate SamplingRate { get; }

        VMDAudioChannel AudioChannel { get; }

        VMDBitrate BitRate { get; }
    }

    public interface IVideoStream : IMediaStream
    {
        VMDDuration Duration { get; }

        VMDResolution Resolution { get; }

        VMDStreamFormat StreamFormat { get;}

        VMDFrameRate FrameRate { get;}

        VMDAspectRatio AspectRatio { get;}

        VMDFrameStruct FrameStruct { get; }

        VMDBitrate BitRate { get; }
    }
}
