// Stand-in for the asset manager's AudioFile: an audio file asset with its tags and stream format (no media-info reader here: format and tags stay unknown).

using SelleVan.Assets.Interface;
using SelleVan.Common;

namespace SelleVan.AssetsManager
{
    public class AudioFile : AVFile
    {
        public AudioFile(AssetId assetId, string fullName)
            : base(assetId, fullName, MediaTypes.Audio)
        {
        }

        /// <summary>
        /// The thumbnail shown for audio files.
        /// </summary>
        public static FrameSource DefaultAudioThumbnail { get; private set; }

        public string Album { get; private set; }

        public string Artist { get; private set; }

        public string Genre { get; private set; }

        public string GroupName { get; private set; }

        public IAudioStream AudioFormat { get; private set; }
    }
}
