// Stand-in for the NMTTranscoder COM type library: the option whether an item is transcoded.
namespace NMTTranscoderLib
{
    public interface INMTranscoderOptionUseItem
    {
        void SetUseItem(NMT_OPTION_USEITEM_STATE state);
    }
}
