// Stand-in for the editing engine video processor's deinterlace methods (NEE type library).
namespace NEE
{
    public enum INeVideoProc_DeinterlaceMethod
    {
        INeVideoProc_DeinterlaceMethod_MotionAdaptive = 0,
    }
}
