// Stand-in for the DirectShow seeking capabilities: the capabilities the players ask a graph for.
using System;

namespace SelleVan.Common.Interop
{
    [Flags]
    public enum AMSeekingSeekingCapabilities
    {
        CanSeekAbsolute = 0x001,
    }
}
