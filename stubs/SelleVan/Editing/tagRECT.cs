// Stand-in for the Win32 RECT the editing engine's players use for their window region.

namespace SelleVan.Editing
{
    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
