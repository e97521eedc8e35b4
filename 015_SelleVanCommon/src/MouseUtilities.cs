using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace SelleVan.Common
{
    /// <summary>
    /// The mouse position relative to a visual, read from the system cursor; unlike Mouse.GetPosition
    /// it is right during a drag and drop.
    /// </summary>
    public static class MouseUtilities
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(ref Win32Point pt);

        public static Point GetMousePosition(Visual relativeTo)
        {
            Win32Point mouse = new Win32Point();
            GetCursorPos(ref mouse);
            return relativeTo.PointFromScreen(new Point(mouse.X, mouse.Y));
        }
    }
}
