// Stand-in for the DirectShow VMR-9 allocator notify interface: what a custom allocator calls back on the renderer.
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IVMRSurfaceAllocatorNotify9
    {
        [PreserveSig]
        int AdviseSurfaceAllocator(IntPtr dwUserID, IVMRSurfaceAllocator9 lpIVRMSurfaceAllocator);

        [PreserveSig]
        int SetD3DDevice(IntPtr lpD3DDevice, IntPtr hMonitor);

        [PreserveSig]
        int ChangeD3DDevice(IntPtr lpD3DDevice, IntPtr hMonitor);

        [PreserveSig]
        int AllocateSurfaceHelper(ref VMR9AllocationInfo lpAllocInfo, ref int lpNumBuffers, IntPtr[] lplpSurface);
    }
}
