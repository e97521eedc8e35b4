// Stand-in for the NMTTranscoder generic profile COM class: the transcoder engine is not installed, so creating it fails as an unregistered COM class does.
using System.Runtime.InteropServices;

namespace NMTTranscoderLib
{
    public class NMTranscoderProfileGenericClass : INMTranscoderProfileGeneric
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public NMTranscoderProfileGenericClass()
        {
            throw new COMException("The transcoder engine (NMTTranscoder) is not installed.", REGDB_E_CLASSNOTREG);
        }

        public INMProfilePropertyContainer GetGeneralPropertyContainer() { return null; }
        public INMProfilePropertyContainer GetVideoPropertyContainer() { return null; }
        public INMProfilePropertyContainer GetAudioPropertyContainer(int index) { return null; }
    }
}
