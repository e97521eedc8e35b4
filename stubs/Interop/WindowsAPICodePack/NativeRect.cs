// Stand-in for the Windows API Code Pack native RECT structure: a rectangle the thumbnail toolbar code passes to Windows.
using System.Runtime.InteropServices;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    [StructLayout(LayoutKind.Sequential)]
    public struct NativeRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
