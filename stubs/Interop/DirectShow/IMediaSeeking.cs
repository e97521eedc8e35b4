// Stand-in for the DirectShow seeking interface of a graph: the seeking calls the players make on a graph.
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IMediaSeeking
    {
        [PreserveSig]
        int GetCapabilities(out AMSeekingSeekingCapabilities pCapabilities);

        [PreserveSig]
        int SetTimeFormat(Guid pFormat);

        [PreserveSig]
        int GetDuration(out long pDuration);

        [PreserveSig]
        int GetCurrentPosition(out long pCurrent);

        [PreserveSig]
        int SetPositions(DsLong pCurrent, AMSeekingSeekingFlags dwCurrentFlags, DsLong pStop, AMSeekingSeekingFlags dwStopFlags);

        [PreserveSig]
        int SetRate(double dRate);

        [PreserveSig]
        int GetRate(out double pdRate);
    }
}
