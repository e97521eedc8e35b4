// Stand-in for the editing engine video processor's colour spaces (NEE type library).
namespace NEE
{
    public enum INeVideoProc_Colorspace
    {
        INeVideoProc_Colorspace_RGB32 = 0,
    }
}
