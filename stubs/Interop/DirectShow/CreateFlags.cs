// Stand-in for the Direct3D 9 device creation flags: the flags the players pass when they create a device.
using System;

namespace SelleVan.Common.Interop
{
    [Flags]
    public enum CreateFlags
    {
        D3DCREATE_FPU_PRESERVE = 0x00000002,
        D3DCREATE_MULTITHREADED = 0x00000004,
        D3DCREATE_SOFTWARE_VERTEXPROCESSING = 0x00000020,
    }
}
