/*
 * Creates a plain native child window when WPF builds the host and destroys it when WPF tears the
 * host down. Each message of that window goes to WndProcEvent before the default handling. WPF
 * itself calls BuildWindowCore and DestroyWindowCore.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace SelleVan.Common
{
    /// <summary>
    /// Hosts a native child window in WPF; the native core and the video renderer draw into its
    /// Handle. Every message of that window is passed on through WndProcEvent.
    /// </summary>
    public class ControlHost : HwndHost
    {
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;
        private const int WS_CLIPCHILDREN = 0x02000000;
        private const int WS_CLIPSIBLINGS = 0x04000000;

        [DllImport("user32.dll", EntryPoint = "CreateWindowEx", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateWindowEx(int dwExStyle, string lpszClassName, string lpszWindowName, int style,
            int x, int y, int width, int height, IntPtr hwndParent, IntPtr hMenu, IntPtr hInst, IntPtr pvParam);

        [DllImport("user32.dll", EntryPoint = "DestroyWindow", CharSet = CharSet.Unicode)]
        private static extern bool DestroyWindow(IntPtr hwnd);

        public event WndProcHandler WndProcEvent;

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // This is a zero-sized window of the "static" class, which HwndHost later sizes to its
            // layout slot. The clip styles keep drawing in this window from painting over sibling
            // and child windows.
            IntPtr hwnd = CreateWindowEx(0, "static", string.Empty, WS_CHILD | WS_VISIBLE | WS_CLIPCHILDREN | WS_CLIPSIBLINGS,
                0, 0, 0, 0, hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            return new HandleRef(this, hwnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            DestroyWindow(hwnd.Handle);
        }

        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            WndProcHandler handler = WndProcEvent;
            if (handler != null)
            {
                // Handlers cannot mark the message handled, so the base WndProc still runs for
                // every message.
                handler(hwnd, msg, wParam, lParam);
            }
            return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
        }
    }
}
