// Stand-in for the Direct3D 9 device interface: no Direct3D device exists here.
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IDirect3DDevice9
    {
        [PreserveSig]
        int TestCooperativeLevel();

        [PreserveSig]
        int StretchRect(IntPtr pSourceSurface, IntPtr pSourceRect, IntPtr pDestSurface, IntPtr pDestRect, D3DTEXTUREFILTERTYPE filter);
    }
}
