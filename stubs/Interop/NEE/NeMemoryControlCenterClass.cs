// Stand-in for the editing engine's memory control class: the engine is not installed, so it cannot be created.
namespace NEE
{
    public class NeMemoryControlCenterClass : INeMemoryControl
    {
        public NeMemoryControlCenterClass()
        {
            throw NeComStandIn.NotRegistered("NeMemoryControlCenter");
        }

        public void SetRemainMemorySize(int mb, out int remain)
        {
            throw NeComStandIn.NotRegistered("NeMemoryControlCenter");
        }

        public void AdjustThresholdByTimeLine(NeTimeline timeline)
        {
            throw NeComStandIn.NotRegistered("NeMemoryControlCenter");
        }
    }
}
