// Stand-in for the editing engine's resize methods (NEE type library).
namespace NEE
{
    public enum NES_ResizeMethod
    {
        NES_ResizeMethod_BicublicTenTap = 1,
    }
}
