// Stand-in for the NMTTranscoder COM type library: the state of a transcoding run.
namespace NMTTranscoderLib
{
    public enum NMT_PROGRESS_JOBSTATE
    {
        NMT_Progress_Running = 0,
        NMT_Progress_Finished = 1,
        NMT_Progress_Failed = 2,
        NMT_Progress_Aborted = 3,
    }
}
