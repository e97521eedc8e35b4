// Stand-in for the editing engine's colour spaces (NEE type library).
namespace NEE
{
    public enum TLColorSpace
    {
        YUY2 = 0,
        RGB32 = 1,
        eTLColorSpace_YUY2 = YUY2,
        eTLColorSpace_RGB = RGB32,
    }
}
