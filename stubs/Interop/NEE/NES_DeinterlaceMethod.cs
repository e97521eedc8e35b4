// Stand-in for the editing engine's deinterlace methods (NEE type library).
namespace NEE
{
    public enum NES_DeinterlaceMethod
    {
        NES_DMethod_Interpolate = 0,
        NES_DMethod_MotionAdaptive = 1,
    }
}
