// Stand-in for the Windows API Code Pack native POINT structure: a point the thumbnail toolbar code passes to Windows.
using System.Runtime.InteropServices;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    [StructLayout(LayoutKind.Sequential)]
    public struct NativePoint
    {
        public int X;
        public int Y;
    }
}
