// Stand-in for the editing engine video processor's frame structures (NEE type library).
namespace NEE
{
    public enum INeVideoProc_FrameStructure
    {
        INeVideoProc_FrameStructure_Progressive = 0,
    }
}
