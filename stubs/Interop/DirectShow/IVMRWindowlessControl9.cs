// Stand-in for the DirectShow VMR-9 windowless control interface: drawing into a native window.
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IVMRWindowlessControl9
    {
        [PreserveSig]
        int GetNativeVideoSize(out int lpWidth, out int lpHeight, out int lpARWidth, out int lpARHeight);

        [PreserveSig]
        int SetVideoPosition(DsRect lpSRCRect, DsRect lpDSTRect);

        [PreserveSig]
        int SetVideoClippingWindow(IntPtr hwnd);

        [PreserveSig]
        int RepaintVideo(IntPtr hwnd, IntPtr hdc);

        [PreserveSig]
        int DisplayModeChanged();
    }
}
