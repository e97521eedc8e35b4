// Stand-in for the editing engine's EffectTrack: the track of effects laid over the whole movie.

namespace SelleVan.Editing
{
    public class EffectTrack : Track
    {
        public EffectTrack()
        {
            Type = TrackType.Effect;
            SupportedItemAssetTypes = SelleVan.Assets.Interface.AssetType.Filter | SelleVan.Assets.Interface.AssetType.FilterGroup;
        }
    }
}
