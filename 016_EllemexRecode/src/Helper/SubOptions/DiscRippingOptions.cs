using Ellemex.Recode.CommonContracts.Encoding;

namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// The last target, recorder and burn speed chosen for a disc copy.
    /// </summary>
    public class DiscRippingOptions
    {
        public TargetType LastSelectedTargetType = TargetType.SaveToHDD;
        public string LastSelectedRecorder;
        public int LastSelectedBurnSpeed;
    }
}
