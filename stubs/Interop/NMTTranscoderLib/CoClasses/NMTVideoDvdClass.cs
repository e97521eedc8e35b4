// Stand-in for the NMTTranscoder DVD reader COM class: the transcoder engine is not installed, so creating it fails as an unregistered COM class does.
using System.Runtime.InteropServices;

namespace NMTTranscoderLib.CoClasses
{
    public class NMTVideoDvdClass : NMTVideoDvd
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public NMTVideoDvdClass()
        {
            throw new COMException("The transcoder engine (NMTTranscoder) is not installed.", REGDB_E_CLASSNOTREG);
        }
    }
}
