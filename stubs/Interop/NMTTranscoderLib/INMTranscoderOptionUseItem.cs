// Stand-in for the NMTTranscoder COM type library: the option whether an item is transcoded.
namespace NMTTranscoderLib
{
    public interface INMTranscoderOptionUseItem
    {
    }
}
