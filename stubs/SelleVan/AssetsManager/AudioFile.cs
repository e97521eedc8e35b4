// Stand-in for the asset manager's AudioFile: an audio file asset with its tags and stream format (no media-info reader here: format and tags stay unknown).

using SelleVan.Assets.Interface;
using SelleVan.Common;

namespace SelleVan.AssetsManager
{
    public class AudioFile : AVFile
    {
        public AudioFile()
        {
        }

        public AudioFile(AssetId assetId, string fullName)
            : base(assetId, fullName, MediaTypes.Audio)
        {
        }

        /// <summary>
        /// The thumbnail shown for audio files.
        /// </summary>
        public static FrameSource DefaultAudioThumbnail { get; set; }

        public string Album { get; set; }

        public string Artist { get; set; }

        public string Genre { get; set; }

        public string GroupName { get; set; }

        public IAudioStream AudioFormat { get; set; }
    }
}
