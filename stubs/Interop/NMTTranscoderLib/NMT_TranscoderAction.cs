// Stand-in for the NMTTranscoder COM type library: what the transcoder does after a target file error.
namespace NMTTranscoderLib
{
    public enum NMT_TranscoderAction
    {
        NMT_TRANSCODER_ACTION_CONTINUE = 0,
        NMT_TRANSCODER_ACTION_FAIL = 1,
    }
}
