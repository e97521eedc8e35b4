// Stand-in for the editing engine resize filter's methods (NEE type library).
namespace NEE
{
    public enum NeResizeMethod
    {
        NeResizeMethod_SimpleBilinear = 0,
    }
}
