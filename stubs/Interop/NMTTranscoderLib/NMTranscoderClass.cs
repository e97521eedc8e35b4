// Stand-in for the NMTTranscoder COM class: the transcoder engine is not installed, so creating it fails as an unregistered COM class does.
using System.Runtime.InteropServices;

namespace NMTTranscoderLib
{
    public class NMTranscoderClass : INMTranscoder
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public NMTranscoderClass()
        {
            throw new COMException("The transcoder engine (NMTTranscoder) is not installed.", REGDB_E_CLASSNOTREG);
        }
    }
}
