// Stand-in for the asset library's IMediaAsset: what is known of a media file (format, rotation, audio streams) and the tags, faces and places the user gave it.

using System.Collections.Generic;
using SelleVan.Common;

namespace SelleVan.Assets.Interface
{
    public interface IMediaAsset
    {
        AssetId ID { get; }

        string Name { get; }

        string FullName { get; }

        AssetType Type { get; }

        LabelType Label2 { get; set; }

        VMDFrameStruct FrameStruct { get; }

        /// <summary>
        /// Lengths in 100 ns units: the whole media, its video and audio streams, and the marked part.
        /// </summary>
        long MediaDuration { get; }

        long Duration { get; }

        long VideoStreamDuration { get; }

        long AudioStreamDuration { get; }

        long MarkIn { get; set; }

        long MarkOut { get; set; }

        int AudioStreamIndex { get; set; }

        bool IsSlideShow { get; }

        /// <summary>
        /// The slides of a slideshow asset.
        /// </summary>
        List<AssetId> SlidesList { get; }

        VMDResolution Resolution { get; }

        VMDAspectRatio AspectRatio { get; }

        VMDFrameRate FrameRate { get; }

        int Rotation { get; }

        int Orientation { get; }

        bool HasAudioStream { get; }

        int AudioStreamCount { get; }

        IList<int> AudioStreamIndexList { get; }

        string AITags { get; set; }

        List<string> ListAITags { get; set; }

        string Faces { get; set; }

        List<string> ListFaceNames { get; set; }

        string Place { get; set; }

        List<string> ListPlaces { get; set; }
    }
}
