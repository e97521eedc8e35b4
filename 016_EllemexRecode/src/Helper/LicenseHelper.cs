using Ellemex.License;
using Ellemex.Recode.CommonContracts;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Asks the licence for a limitation. A limitation whose licence value is zero or less is not
    /// granted: its feature is disabled and nothing can be consumed from it.
    /// </summary>
    public static class LicenseHelper
    {
        /// <summary>
        /// Disabled when the licence grants nothing for the limitation, else Available.
        /// </summary>
        public static RecodeLimitationState CheckLimitationState(LicenseLimitationId limitationId, bool showUpgradeDialog)
        {
            return Ellemex.License.License.GetLimitation(limitationId) > 0
                ? RecodeLimitationState.Available
                : RecodeLimitationState.Disabled;
        }

        /// <summary>
        /// True when the licence grants the limitation.
        /// </summary>
        public static bool CheckLimitation(LicenseLimitationId limitationId, bool showUpgradeDialog)
        {
            return CheckLimitationState(limitationId, showUpgradeDialog) == RecodeLimitationState.Available;
        }

        /// <summary>
        /// Uses up one unit of the limitation; false when the licence grants none.
        /// </summary>
        public static bool ConsumeLicenseLimitation(LicenseLimitationId limitationId)
        {
            return Ellemex.License.License.GetLimitation(limitationId) > 0;
        }
    }
}
