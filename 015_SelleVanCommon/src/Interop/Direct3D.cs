// Stand-in for the Direct3D 9 runtime entry points (d3d9.dll): no Direct3D device is available here, so creation fails.
// It stays in NVCommon because its results are the IDirect3D9 interfaces declared over this part's D3D enums.
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public static class Direct3D
    {
        /// <summary>D3DERR_NOTAVAILABLE.</summary>
        private const int D3DERR_NOTAVAILABLE = unchecked((int)0x8876086A);

        public static IDirect3D9 Direct3DCreate9(ushort sdkVersion)
        {
            throw new COMException("No Direct3D 9 device is available.", D3DERR_NOTAVAILABLE);
        }

        public static int Direct3DCreate9Ex(ushort sdkVersion, out IDirect3D9Ex direct3D)
        {
            direct3D = null;
            throw new COMException("No Direct3D 9 device is available.", D3DERR_NOTAVAILABLE);
        }
    }
}
