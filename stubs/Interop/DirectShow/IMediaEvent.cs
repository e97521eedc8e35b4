// Stand-in for the DirectShow graph event interface: the queued events of a graph.
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IMediaEvent
    {
        [PreserveSig]
        int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout);

        [PreserveSig]
        int FreeEventParams(EventCode lEvCode, IntPtr lParam1, IntPtr lParam2);
    }
}
