// Stand-in for the NMTTranscoder COM type library: the DVD reader of the transcoder.
namespace NMTTranscoderLib
{
    public interface NMTVideoDvd
    {
    }
}
