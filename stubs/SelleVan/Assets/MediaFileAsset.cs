// Stand-in for the asset library's media asset of a file: keeps the file name and what the user sets; the media format is not read here (no media-info engine), so a video or audio file takes the clips' default length and a picture's stays unknown (zero).

using System.Collections.Generic;
using SelleVan.Common;

namespace SelleVan.Assets.Interface
{
    public class MediaFileAsset : IMediaAsset
    {
        private readonly string _fullName;
        private readonly List<int> _audioStreams = new List<int>();

        private readonly List<AssetId> _slides = new List<AssetId>();

        public MediaFileAsset(AssetId id, string fullName)
        {
            ID = id;
            _fullName = fullName;
            // The length is not read (no media-info engine): a video or audio file is taken to be
            // as long as its clips are made (AVFileItem's default), marked whole.
            if (Type == AssetType.Video || Type == AssetType.Audio)
            {
                MediaDuration = SelleVan.Editing.AVFileItem.DefaultSourceSeconds * 10000000L;
                VideoStreamDuration = Type == AssetType.Video ? MediaDuration : 0;
                AudioStreamDuration = Type == AssetType.Audio ? MediaDuration : 0;
                MarkOut = MediaDuration;
            }
        }

        public AssetId ID { get; private set; }

        public string Name
        {
            get { return System.IO.Path.GetFileName(_fullName); }
        }

        public AssetType Type
        {
            get { return ID.Type; }
        }

        public LabelType Label2 { get; set; }

        public VMDFrameStruct FrameStruct { get; private set; }

        public long MediaDuration { get; private set; }

        public long Duration
        {
            get { return MediaDuration; }
        }

        public long VideoStreamDuration { get; private set; }

        public long AudioStreamDuration { get; private set; }

        public long MarkIn { get; set; }

        public long MarkOut { get; set; }

        public int AudioStreamIndex { get; set; }

        public bool IsSlideShow
        {
            get { return _slides.Count > 0; }
        }

        public List<AssetId> SlidesList
        {
            get { return _slides; }
        }

        public string FullName
        {
            get { return _fullName; }
        }

        public VMDResolution Resolution { get; private set; }

        public VMDAspectRatio AspectRatio { get; private set; }

        public VMDFrameRate FrameRate { get; private set; }

        public int Rotation { get; private set; }

        public int Orientation { get; private set; }

        public bool HasAudioStream
        {
            get { return _audioStreams.Count > 0; }
        }

        public int AudioStreamCount
        {
            get { return _audioStreams.Count; }
        }

        public IList<int> AudioStreamIndexList
        {
            get { return _audioStreams; }
        }

        public string AITags { get; set; }

        public List<string> ListAITags { get; set; }

        public string Faces { get; set; }

        public List<string> ListFaceNames { get; set; }

        public string Place { get; set; }

        public List<string> ListPlaces { get; set; }
    }
}
