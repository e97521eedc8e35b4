// Stand-in for the DirectShow graph event interface with window notification.
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IMediaEventEx : IMediaEvent
    {
        [PreserveSig]
        int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData);
    }
}
