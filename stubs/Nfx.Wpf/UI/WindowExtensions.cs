// Stand-in for the Ellemex framework's window extensions: shows or hides a WPF window through its Win32 handle.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Ellemex.Framework.Wpf.UI
{
    public static class WindowExtensions
    {
        /// <summary>Calls Win32 ShowWindow with the command (SW_HIDE, SW_SHOW, ...) on the window's handle.</summary>
        public static void ShowWindow(this Window window, int command)
        {
            IntPtr handle = new WindowInteropHelper(window).Handle;
            if (handle != IntPtr.Zero)
            {
                ShowWindow(handle, command);
            }
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    }
}
