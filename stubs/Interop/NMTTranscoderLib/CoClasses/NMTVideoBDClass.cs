// Stand-in for the NMTTranscoder Blu-ray reader COM class: the transcoder engine is not installed, so creating it fails as an unregistered COM class does.
using System.Runtime.InteropServices;

namespace NMTTranscoderLib.CoClasses
{
    public class NMTVideoBDClass : INMTVideoBD
    {
        public NMTVideoBDClass()
        {
            throw new COMException("The transcoder engine (NMTTranscoder) is not installed.", unchecked((int)0x80040154));
        }
    }
}
