// Stand-in for the NMTTranscoder COM type library: the options of a transcoding item.
namespace NMTTranscoderLib
{
    public interface INMTranscoderOptions
    {
    }
}
