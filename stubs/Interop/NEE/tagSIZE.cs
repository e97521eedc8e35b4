// Stand-in for the editing engine's size structure (NEE type library).
namespace NEE
{
    public struct tagSIZE
    {
        public int cx;
        public int cy;
    }
}
