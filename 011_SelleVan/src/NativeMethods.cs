/*
 * Collects the Win32 constants, sequential-layout structures and P/Invoke declarations for window
 * styles, hit testing, regions, monitors, placement and power status. Apart from the DPI helpers,
 * the code is declarations that pass straight to user32, gdi32 or kernel32. The DPI helpers share
 * GetScreenDpi, which takes the screen device context, reads its horizontal logical DPI and
 * releases it on every call. It falls back to 96 when no context is returned or the value read is
 * not positive. MONITORINFO and WINDOWPLACEMENT fill in their own size fields, which the native
 * calls check before they fill the rest.
 */
using System;
using System.Runtime.InteropServices;

namespace SelleVan
{
    /// <summary>
    /// The Win32 calls, messages and structures the main window uses for its borderless frame,
    /// placement, power and device messages.
    /// </summary>
    internal static class NativeMethods
    {
        #region Messages and constants
        /// <summary>
        /// The lParam of this message points to a MINMAXINFO whose maximized size, position and
        /// tracking limits the handler may change.
        /// </summary>
        public const int WM_GETMINMAXINFO = 0x0024;
        /// <summary>
        /// The reply to this message is one of the HT values below; HTCAPTION lets the area drag
        /// the window, and the edge and corner values let it resize.
        /// </summary>
        public const int WM_NCHITTEST = 0x0084;
        public const int WM_DEVICECHANGE = 0x0219;
        public const int WM_POWERBROADCAST = 0x0218;
        public const int WM_DWMCOMPOSITIONCHANGED = 0x031E;

        /// <summary>
        /// A negative index for GetWindowLong and SetWindowLong that selects the style word;
        /// WS_MINIMIZEBOX and WS_THICKFRAME are bits in that word.
        /// </summary>
        public const int GWL_STYLE = -16;
        public const int WS_MINIMIZEBOX = 0x00020000;
        public const int WS_THICKFRAME = 0x00040000;
        public const int SW_MAXIMIZE = 3;
        /// <summary>
        /// With this flag MonitorFromWindow returns the nearest monitor rather than none when the
        /// window lies on no monitor.
        /// </summary>
        public const int MONITOR_DEFAULTTONEAREST = 0x00000002;

        public const int HTCLIENT = 1;
        public const int HTCAPTION = 2;
        public const int HTLEFT = 10;
        public const int HTRIGHT = 11;
        public const int HTTOP = 12;
        public const int HTTOPLEFT = 13;
        public const int HTTOPRIGHT = 14;
        public const int HTBOTTOM = 15;
        public const int HTBOTTOMLEFT = 16;
        public const int HTBOTTOMRIGHT = 17;

        /// <summary>
        /// The GetDeviceCaps index for pixels per logical inch across; 96 is that value at 100 %
        /// scaling.
        /// </summary>
        private const int LOGPIXELSX = 88;
        private const double DefaultDpi = 96.0;
        #endregion

        #region Structures
        public enum CombineRgnStyles
        {
            /// <summary>
            /// The CombineRgn mode that makes the destination the union of both source regions.
            /// </summary>
            RGN_OR = 2,
        }

        public enum ACLineStatus : byte
        {
            /// <summary>
            /// Only the offline value is named; the power check compares against it alone.
            /// </summary>
            Offline = 0,
        }

        /// <summary>
        /// The fields follow the native SYSTEM_POWER_STATUS order: four bytes, then two 32-bit
        /// counts of seconds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SystemPowerStatus
        {
            public byte ACLineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte Reserved1;
            public int BatteryLifeTime;
            public int BatteryFullLifeTime;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NativePoint
        {
            /// <summary>
            /// NativePoint and POINT have the same layout of two 32-bit ints, x before y.
            /// </summary>
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            /// <summary>
            /// Right and Bottom are edges, not sizes; the width is Right - Left.
            /// </summary>
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        /// <summary>
        /// A class rather than a struct, so GetMonitorInfo receives it by reference and [In, Out]
        /// copies the filled fields back.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            /// 4 + 16 + 16 + 4 = 40 bytes; GetMonitorInfo fails unless this is set before the call.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor = new RECT();
            public RECT rcWork = new RECT();
            public int dwFlags = 0;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT
        {
            /// <summary>
            /// For these fields it is 3 × 4 + 8 + 8 + 16 = 44 bytes.
            /// </summary>
            public int Length;
            public int Flags;
            public int ShowCmd;
            public POINT MinPosition;
            public POINT MaxPosition;
            public RECT NormalPosition;

            /// <summary>
            /// A placement with its length set, as GetWindowPlacement requires.
            /// </summary>
            public static WINDOWPLACEMENT Default
            {
                get
                {
                    WINDOWPLACEMENT placement = new WINDOWPLACEMENT();
                    placement.Length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
                    return placement;
                }
            }
        }
        #endregion

        #region DPI conversion
        /// <summary>
        /// Device independent units (1/96 inch) to pixels at the screen's DPI.
        /// </summary>
        public static int ConvertDIUToPixel(double diu)
        {
            // Example: 100 DIU at 144 dpi gives 100 × 144 / 96 = 150 pixels. Math.Round rounds
            // halves to even, so 2.5 becomes 2.
            return (int)Math.Round(diu * GetScreenDpi() / DefaultDpi);
        }

        /// <summary>
        /// Pixels to device independent units (1/96 inch) at the screen's DPI.
        /// </summary>
        public static double ConvertPixelToDIU(int pixel)
        {
            // This direction is not rounded; 150 pixels at 144 dpi gives 100.0. Each call reads
            // the DPI again.
            return pixel * DefaultDpi / GetScreenDpi();
        }

        private static double GetScreenDpi()
        {
            // A null window handle gives the device context of the whole screen.
            IntPtr hdc = GetDC(IntPtr.Zero);
            if (hdc == IntPtr.Zero)
            {
                return DefaultDpi;
            }
            // The finally block releases the context even when GetDeviceCaps throws, under the
            // same null window it was taken for.
            try
            {
                int dpi = GetDeviceCaps(hdc, LOGPIXELSX);
                return dpi > 0 ? dpi : DefaultDpi;
            }
            finally
            {
                ReleaseDC(IntPtr.Zero, hdc);
            }
        }
        #endregion

        #region user32, gdi32, kernel32
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// When the call succeeds, the system owns the region, and the caller must not delete it
        /// afterwards.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, int bRedraw);

        [DllImport("user32.dll")]
        public static extern IntPtr DefWindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, int dwFlags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, [In, Out] MONITORINFO lpmi);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// The x2 and y2 edges are exclusive, and cx and cy are the width and height of the corner
        /// ellipse. The returned handle is freed with DeleteObject unless it is handed to
        /// SetWindowRgn.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateRoundRectRgn(int x1, int y1, int x2, int y2, int cx, int cy);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateRectRgn(int x1, int y1, int x2, int y2);

        /// <summary>
        /// The destination must already be a region handle; a return of 0 means the combine failed.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int CombineRgn(IntPtr hrgnDest, IntPtr hrgnSrc1, IntPtr hrgnSrc2, CombineRgnStyles fnCombineMode);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Fills the structure and returns false when the status cannot be read.
        /// </summary>
        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetSystemPowerStatus(ref SystemPowerStatus lpSystemPowerStatus);

        /// <summary>
        /// Unicode marshalling sends the path as UTF-16 to the wide entry point; the folder then
        /// joins the search path for later DLL loads.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetDllDirectory(string lpPathName);
        #endregion
    }
}
