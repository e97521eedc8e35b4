// Stand-in for the DirectShow VIDEOINFOHEADER2 structure: a video format with its picture aspect ratio, laid out as the native one.
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    [StructLayout(LayoutKind.Sequential), ComVisible(false)]
    public struct VideoInfoHeader2
    {
        public DsRect rcSource;
        public DsRect rcTarget;
        public int dwBitRate;
        public int dwBitErrorRate;
        public long AvgTimePerFrame;
        public int dwInterlaceFlags;
        public int dwCopyProtectFlags;
        public int dwPictAspectRatioX;
        public int dwPictAspectRatioY;
        public int dwReserved1;
        public int dwReserved2;
        public BitmapInfoHeader bmiHeader;
    }
}
