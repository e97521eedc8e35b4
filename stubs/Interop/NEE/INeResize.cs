// Stand-in for the editing engine resize filter interface (NEE type library).
namespace NEE
{
    public interface INeResize
    {
        int SetTarget(int width, int height, int aspectWidth, int aspectHeight, NeResizeMethod method, NeFramePlacement placement);
    }
}
