// Stand-in for the NMTTranscoder COM type library: the transcoder, which runs a transcoding of its items.
namespace NMTTranscoderLib
{
    public interface INMTranscoder
    {
    }
}
