/*
 * Declares P/Invoke signatures for native window, region and device-context calls. Only
 * ConvertPixelToDIU has a body: it takes the screen's device context, reads the logical DPI on
 * both axes, and releases the context in a finally block even if reading throws. The other
 * declarations have no logic and pass their arguments straight to the system.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The user32 and gdi32 calls the editor's windows use: regions, positions and styles of
    /// hosted native windows, finding and activating top-level windows, and screen scaling.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// GetDeviceCaps indexes for logical pixels per inch along the screen's width and height;
        /// at 100% scaling both report 96.
        /// </summary>
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;

        /// <summary>
        /// Sequential layout keeps the four ints in the order of the native RECT, so GetWindowRect
        /// can fill this struct directly through its out parameter.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct tagRECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Callback for EnumChildWindows: it runs once per child window and receives the string
        /// passed to EnumChildWindows; returning false stops the enumeration.
        /// </summary>
        internal delegate bool EnumWindowsProc(IntPtr hwnd, string lParam);

        [DllImport("gdi32.dll")]
        internal static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

        [DllImport("user32.dll")]
        internal static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool redraw);

        [DllImport("user32.dll")]
        internal static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        [DllImport("user32.dll")]
        internal static extern int GetWindowLongW(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        internal static extern int SetWindowLongW(IntPtr hWnd, int index, int newLong);

        [DllImport("user32.dll")]
        internal static extern bool SetLayeredWindowAttributes(IntPtr hwnd, uint crKey, byte alpha, uint flags);

        [DllImport("user32.dll")]
        internal static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        internal static extern void SwitchToThisWindow(IntPtr hWnd, bool altTab);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc enumFunc, string lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetClassName(IntPtr hWnd, StringBuilder className, int maxCount);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll")]
        internal static extern bool GetWindowRect(IntPtr hWnd, out tagRECT rect);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int index);

        /// <summary>
        /// Turns screen pixels into device-independent units (1/96 inch) at the screen's scaling,
        /// e.g. (150, 300) at 150% gives (100, 200).
        /// </summary>
        internal static Point ConvertPixelToDIU(Point pixels)
        {
            // A zero window handle gives the device context of the whole screen, which must be
            // handed back with ReleaseDC.
            IntPtr hdc = GetDC(IntPtr.Zero);
            try
            {
                int dpiX = GetDeviceCaps(hdc, LOGPIXELSX);
                int dpiY = GetDeviceCaps(hdc, LOGPIXELSY);
                // A DPI reading of zero leaves that axis in pixels instead of dividing by zero;
                // otherwise, for example, X = 150 at 120 DPI becomes 150 * 96 / 120 = 120.
                return new Point(dpiX > 0 ? pixels.X * 96.0 / dpiX : pixels.X, dpiY > 0 ? pixels.Y * 96.0 / dpiY : pixels.Y);
            }
            finally
            {
                ReleaseDC(IntPtr.Zero, hdc);
            }
        }
    }
}
