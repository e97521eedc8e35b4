using System;
using System.Drawing;
using Microsoft.WindowsAPICodePack.Taskbar;

namespace Microsoft.WindowsAPICodePack.Shell
{
    /// <summary>
    /// Provides utilities for working with top-level windows.
    /// </summary>
    internal static class WindowUtilities
    {
        /// <summary>
        /// Gets the offset between the parent window's client origin and the child window's client origin.
        /// </summary>
        /// <param name="hwnd">The <c>HWND</c> of the child window.</param>
        /// <param name="hwndParent">The <c>HWND</c> of the parent window.</param>
        /// <returns>The offset.</returns>
        internal static Point GetParentOffsetOfChild(IntPtr hwnd, IntPtr hwndParent)
        {
            // ClientToScreen on a zeroed point gives the screen position of that window's client
            // origin.
            NativePoint clientOriginOfParent = new NativePoint();
            NativePoint clientOriginOfChild = new NativePoint();
            TabbedThumbnailNativeMethods.ClientToScreen(hwnd, ref clientOriginOfParent);
            TabbedThumbnailNativeMethods.ClientToScreen(hwndParent, ref clientOriginOfChild);

            // The result is the first handle's client origin minus the second handle's client
            // origin, in screen pixels.
            Point offset = new Point(clientOriginOfParent.X - clientOriginOfChild.X, clientOriginOfParent.Y - clientOriginOfChild.Y);
            return offset;
        }

        /// <summary>
        /// Gets the difference between a window's total size and its client area size.
        /// </summary>
        /// <param name="hwnd">The window's <c>HWND</c>.</param>
        /// <returns>The total size minus the client area size.</returns>
        internal static Size GetNonClientArea(IntPtr hwnd)
        {
            NativePoint clientOrigin = new NativePoint();
            NativeRect windowRect = new NativeRect();
            TabbedThumbnailNativeMethods.ClientToScreen(hwnd, ref clientOrigin);
            TabbedThumbnailNativeMethods.GetWindowRect(hwnd, ref windowRect);

            // This gives only the left and top non-client thickness, from the window's outer
            // corner to its client origin, not the total border on both sides.
            return new Size(clientOrigin.X - windowRect.Left, clientOrigin.Y - windowRect.Top);
        }
    }
}
