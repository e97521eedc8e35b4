// Stand-in for the editing engine's colour spaces (NEE type library).
namespace NEE
{
    public enum TLColorSpace
    {
        YUY2 = 0,
        RGB32 = 1,
    }
}
