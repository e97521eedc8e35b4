// Stand-in for the NMTTranscoder COM type library: a Blu-ray/AVCHD disc the transcoder reads.
namespace NMTTranscoderLib
{
    public interface INMTVideoBD
    {
    }
}
