// Stand-in for the NMTTranscoder COM type library: the progress of a transcoding run and of its items.
namespace NMTTranscoderLib
{
    public interface INMTranscoderProgress
    {
        double GetProgress();
        NMT_PROGRESS_JOBSTATE GetJobState();
        int GetChildProgressCount();
        INMTranscoderProgress GetChildProgress(int index);
        INMTranscoderOptions GetProgressOptions();
    }
}
