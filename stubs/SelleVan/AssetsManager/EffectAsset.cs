// Stand-in for the asset manager's EffectAsset: a video/audio effect, title or transition asset with its category; one behind a licence limitation can be used only if the licence grants it.

using Ellemex.License;

namespace SelleVan.AssetsManager
{
    public class EffectAsset : Asset
    {
        public bool IsCustom { get; set; }

        public string CategoryName { get; private set; }

        public string TopCategoryName { get; private set; }

        public bool CanShowInPortraitMode { get; private set; }

        public LicenseLimitationId LimitationId { get; private set; }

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
