// Stand-in for the editing engine deinterlace filter's methods (NEE type library).
namespace NEE
{
    public enum NeDeinterlaceMethod
    {
        NeDeinterlaceMethod_Interpolate = 0,
    }
}
