// Stand-in for the NMCoFoundation COM file time: a time stamp as two 32-bit halves of a Windows file time.
namespace NMCoFoundationLib
{
    public struct _FILETIME
    {
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    }
}
