// Stand-in for the asset library's IEffectAsset: an effect, title or transition asset with its engine id.

using System;

namespace SelleVan.Assets.Interface
{
    public interface IEffectAsset
    {
        string Name { get; }

        Guid NeeGuid { get; }

        AssetType Type { get; }

        bool IsFavorite { get; set; }

        AudioFadeType AudioFadeType { get; }
    }
}
