// Stand-in for the DirectShow RECT structure: a plain left/top/right/bottom rectangle, laid out as the native one.
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    [StructLayout(LayoutKind.Sequential)]
    public struct DsRect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public DsRect(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }
    }
}
