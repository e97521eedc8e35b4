// Stand-in for the NMTTranscoder COM type library: the transcoder, which runs a transcoding of its items and reports its progress.
namespace NMTTranscoderLib
{
    public interface INMTranscoder
    {
        INMTranscoderItemConfigurator GetRootItemConfigurator();
        INMTranscoderOptions GetTranscoderOptions();
        INMTranscoderProgress GetTranscoderProgress();
        void StartTranscoder();
        void CancelTranscoder();
        bool CanPauseTranscoder();
        void PauseTranscoder();
        void ResumeTranscoder();
    }
}
