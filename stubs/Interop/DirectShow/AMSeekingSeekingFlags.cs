// Stand-in for the DirectShow seeking flags: the flags the players pass when they seek.
using System;

namespace SelleVan.Common.Interop
{
    [Flags]
    public enum AMSeekingSeekingFlags
    {
        NoPositioning = 0x00,
        AbsolutePositioning = 0x01,
        RelativePositioning = 0x02,
    }
}
