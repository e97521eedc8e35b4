// Stand-in for the DirectShow VMR-9 presentation info structure: the frame the renderer presents.
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    [StructLayout(LayoutKind.Sequential)]
    public struct VMR9PresentationInfo
    {
        public int dwFlags;
        public IntPtr lpSurf;
        public long rtStart;
        public long rtEnd;
    }
}
