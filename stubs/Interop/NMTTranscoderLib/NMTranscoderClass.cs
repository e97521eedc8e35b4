// Stand-in for the NMTTranscoder COM class: the transcoder engine is not installed, so creating it fails as an unregistered COM class does.
using System.Runtime.InteropServices;

namespace NMTTranscoderLib
{
    public class NMTranscoderClass : INMTranscoder
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public NMTranscoderClass()
        {
            throw NotInstalled();
        }

        private static COMException NotInstalled()
        {
            return new COMException("The transcoder engine (NMTTranscoder) is not installed.", REGDB_E_CLASSNOTREG);
        }

        public INMTranscoderItemConfigurator GetRootItemConfigurator() { throw NotInstalled(); }
        public INMTranscoderOptions GetTranscoderOptions() { throw NotInstalled(); }
        public INMTranscoderProgress GetTranscoderProgress() { throw NotInstalled(); }
        public void StartTranscoder() { throw NotInstalled(); }
        public void CancelTranscoder() { throw NotInstalled(); }
        public bool CanPauseTranscoder() { throw NotInstalled(); }
        public void PauseTranscoder() { throw NotInstalled(); }
        public void ResumeTranscoder() { throw NotInstalled(); }
    }
}
