// Stand-in for the DirectShow VMR-9 surface allocator interface: the calls the renderer makes on a custom allocator.
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IVMRSurfaceAllocator9
    {
        [PreserveSig]
        int InitializeDevice(IntPtr dwUserID, ref VMR9AllocationInfo lpAllocInfo, ref int lpNumBuffers);

        [PreserveSig]
        int TerminateDevice(IntPtr dwID);

        [PreserveSig]
        int GetSurface(IntPtr dwUserID, int surfaceIndex, int surfaceFlags, out IntPtr lplpSurface);

        [PreserveSig]
        int AdviseNotify(IVMRSurfaceAllocatorNotify9 lpIVMRSurfAllocNotify);
    }
}
