// Stand-in for the editing engine's colour spaces (NEE type library).
namespace NEE
{
    public enum TLColorSpace
    {
        RGB32 = 1,
        eTLColorSpace_RGB = RGB32,
    }
}
