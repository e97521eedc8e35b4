// Stand-in for the DirectShow VMR-9 surface allocation flags: the flags the players' surface allocator receives.
using System;

namespace SelleVan.Common.Interop
{
    [Flags]
    public enum VMR9SurfaceAllocationFlags
    {
        TextureSurface = 0x0008,
    }
}
