// Stand-in for the DirectShow graph event interface with window notification: the call the players make to have graph events posted to their window.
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
