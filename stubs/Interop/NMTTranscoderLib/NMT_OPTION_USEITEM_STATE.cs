// Stand-in for the NMTTranscoder COM type library: whether an item of the source is transcoded.
namespace NMTTranscoderLib
{
    public enum NMT_OPTION_USEITEM_STATE
    {
        NMT_OPTION_USEITEM_STATE_OFF = 0,
        NMT_OPTION_USEITEM_STATE_ON = 1,
    }
}
