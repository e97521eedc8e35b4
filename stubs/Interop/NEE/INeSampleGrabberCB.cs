// Stand-in for the editing engine's sample grabber callback interface (NEE type library): what a grabber calls with each frame.
using System;

namespace NEE
{
    public interface INeSampleGrabberCB
    {
        void SampleCB(long sampleTime, IMediaSample pSample);

        void BufferCB(long sampleTime, IntPtr pBuffer, int lBufferLen);
    }
}
