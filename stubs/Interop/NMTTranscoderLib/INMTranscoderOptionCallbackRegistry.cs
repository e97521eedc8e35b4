// Stand-in for the NMTTranscoder COM type library: the registry of callbacks of a transcoding item.
namespace NMTTranscoderLib
{
    public interface INMTranscoderOptionCallbackRegistry
    {
    }
}
