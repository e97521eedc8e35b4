// Stand-in for DirectShow's ISampleGrabberCB (qedit): the callback a sample grabber calls with each sample.
// The editor's sample playback implements it (NVCommon keeps its own internal copy for its players).

using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    [ComImport]
    [Guid("0579154A-2B53-4994-B0D0-E773148EFF85")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISampleGrabberCB
    {
        [PreserveSig]
        int SampleCB(double sampleTime, IntPtr sample);

        [PreserveSig]
        int BufferCB(double sampleTime, IntPtr buffer, int bufferLen);
    }
}
