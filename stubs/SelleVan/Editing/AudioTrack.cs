// Stand-in for the editing engine's AudioTrack: an audio track, with its volume (the first property of its audio level effect, 0-100) and how its clips are drawn.

namespace SelleVan.Editing
{
    public class AudioTrack : Track
    {
        private readonly EffectItem _audioLevel;

        public AudioTrack()
        {
            Type = TrackType.Audio;
            SupportedItemAssetTypes = SelleVan.Assets.Interface.AssetType.Audio | SelleVan.Assets.Interface.AssetType.Narration;
            _audioLevel = new EffectItem();
            _audioLevel.Name = "AudioLevel";
            _audioLevel.EffectType = EffectType.Volume;
            FXPropertyDouble volume = new FXPropertyDouble();
            volume.Min = 0;
            volume.Max = 100;
            volume.DefaultValue = 100;
            volume.Value = 100;
            _audioLevel.EffectProperty.Properties.Add(volume);
        }

        /// <summary>
        /// The track's volume effect.
        /// </summary>
        public EffectItem AudioLevel
        {
            get { return _audioLevel; }
        }

        public TrackAudioViewMode ViewMode { get; set; }
    }
}
