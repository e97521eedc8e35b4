// Stand-in for the DirectShow time format ids: the time format the players set on a graph.
using System;

namespace SelleVan.Common.Interop
{
    public static class TimeFormat
    {
        public static readonly Guid MediaTime = new Guid(0x7b785574, 0x8c82, 0x11cf, 0xbc, 0x0c, 0x00, 0xaa, 0x00, 0xac, 0x74, 0xf6);
    }
}
