// Stand-in for the Win32 BITMAPINFOHEADER structure: the plain fields of a bitmap header, laid out as the native one.
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct BitmapInfoHeader
    {
        public int Size;
        public int Width;
        public int Height;
        public short Planes;
        public short BitCount;
        public int Compression;
        public int ImageSize;
        public int XPelsPerMeter;
        public int YPelsPerMeter;
        public int ClrUsed;
        public int ClrImportant;
    }
}
