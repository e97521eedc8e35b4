// Stand-in for the editing engine's process memory control interface (NEE type library).
namespace NEE
{
    public interface INeMemoryControl
    {
        void SetRemainMemorySize(int mb, out int remain);

        void AdjustThresholdByTimeLine(NeTimeline timeline);
    }
}
