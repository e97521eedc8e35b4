// Stand-in for the editing engine resize filter's frame placements (NEE type library).
namespace NEE
{
    public enum NeFramePlacement
    {
        NeFramePlacement_Letterbox = 0,
    }
}
