// Stand-in for the editing engine's AudioItem: an audio clip on a track, with its beat markers and the audio stream it plays.

using SelleVan.Assets.Interface;
using SelleVan.Common;

namespace SelleVan.Editing
{
    public class AudioItem : AVFileItem
    {
        private readonly MarkerManager _beatMarkerManager = new MarkerManager();
        private bool _isWaveFormVisible;

        public AudioItem()
        {
            ItemType = SelleVan.Movie.Interface.ItemType.AudioItem;
        }

        /// <summary>
        /// An audio clip of the asset placed at startTime, showing the source between the left and
        /// right offsets (frames at the frame rate); its length is what the offsets leave of the
        /// source's audio.
        /// </summary>
        public AudioItem(AssetId assetId, long startTime, double frameRate, long leftOffset, long rightOffset)
            : this()
        {
            AssetID = assetId;
            AssetType = AssetType.Audio;
            StartTime = startTime;
            FrameRate = frameRate;
            LeftOffset = leftOffset;
            RightOffset = rightOffset;
            long sourceFrames = SourceFrames(assetId == null || assetId.MediaAsset == null ? 0 : assetId.MediaAsset.AudioStreamDuration, frameRate);
            Duration = System.Math.Max(0, sourceFrames - leftOffset - rightOffset);
        }

        public MarkerManager BeatMarkerManager
        {
            get { return _beatMarkerManager; }
        }

        /// <summary>
        /// A seamless (looping) piece repeats to fill the movie.
        /// </summary>
        public bool IsSeamless { get; set; }

        /// <summary>
        /// The length of the source's audio stream (100 ns units); unknown (0) without a media reader.
        /// </summary>
        public long AudioStreamDuration { get; set; }

        public bool IsWaveFormVisible
        {
            get { return _isWaveFormVisible; }
            set
            {
                if (_isWaveFormVisible != value)
                {
                    _isWaveFormVisible = value;
                    NotifyPropertyChanged("IsWaveFormVisible");
                }
            }
        }

        /// <summary>
        /// Plays another audio stream of the same file, as one undoable change.
        /// </summary>
        public void ChangeAudioStreamIndex(int streamIndex)
        {
            int old = StreamIndex;
            if (old == streamIndex)
            {
                return;
            }
            StreamIndex = streamIndex;
            SelleVan.Utilities.UndoRedo.History.Record(new SelleVan.Utilities.UndoRedo.DelegateUndoUnit(() => StreamIndex = old, () => StreamIndex = streamIndex));
        }
    }
}
