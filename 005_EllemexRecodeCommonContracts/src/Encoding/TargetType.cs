/*
 * Names where a job's output goes.
 */
using System.Text;

namespace Ellemex.Recode.CommonContracts.Encoding
{
    public enum TargetType
    {
        [LocalizableDescription("idsUnknown")]
        Unknown,
        [LocalizableDescription("idsJobTargetDisc")]
        BurnToDisc,
        [LocalizableDescription("idsJobTargetHDD")]
        SaveToHDD,
        [LocalizableDescription("idsJobTargetISO")]
        SaveToIso,
        MediaBurnerJewelcaseInlay,
        /// <summary>
        /// DVD, VideoTS and ISO share their values with BurnToDisc, SaveToHDD and SaveToIso, so
        /// each pair compares equal.
        /// </summary>
        DVD = BurnToDisc,
        VideoTS = SaveToHDD,
        ISO = SaveToIso
    }
}
