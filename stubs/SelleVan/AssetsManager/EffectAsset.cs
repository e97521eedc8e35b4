// Stand-in for the asset manager's EffectAsset: a video/audio effect, title or transition asset with its category; one behind a licence limitation can be used only if the licence grants it.

using System;
using Ellemex.License;
using SelleVan.Assets.Interface;

namespace SelleVan.AssetsManager
{
    public class EffectAsset : Asset, IEffectAsset
    {
        public EffectAsset()
        {
            CanShowInPortraitMode = true;
        }

        /// <summary>
        /// An effect of the palette: its asset id (of the kind type) identifies this asset, neeGuid the
        /// effect the engine applies.
        /// </summary>
        public EffectAsset(string name, MediaTypes mediaType, AssetType type, Guid neeGuid, string categoryName, string topCategoryName)
            : this()
        {
            AssetID = new AssetId(Guid.NewGuid(), type, null);
            AssetID.EffectAsset = this;
            Name = name;
            MediaType = mediaType;
            NeeGuid = neeGuid;
            CategoryName = categoryName;
            TopCategoryName = topCategoryName;
        }

        public bool IsCustom { get; set; }

        public string CategoryName { get; private set; }

        public string TopCategoryName { get; private set; }

        public bool CanShowInPortraitMode { get; private set; }

        public LicenseLimitationId LimitationId { get; private set; }

        /// <summary>
        /// The effect the engine applies for this asset.
        /// </summary>
        public Guid NeeGuid { get; private set; }

        /// <summary>
        /// The asset's kind, as its id tells it.
        /// </summary>
        public AssetType Type
        {
            get { return AssetID == null ? AssetType.None : AssetID.Type; }
        }

        /// <summary>
        /// The fade of an audio transition.
        /// </summary>
        public AudioFadeType AudioFadeType { get; set; }

        /// <summary>
        /// An effect without a limitation can always be used; one with a limitation only when the
        /// licence grants it.
        /// </summary>
        public bool CanUse
        {
            get { return LimitationId == LicenseLimitationId.None || License.GetLimitation(LimitationId) > 0; }
        }
    }
}
