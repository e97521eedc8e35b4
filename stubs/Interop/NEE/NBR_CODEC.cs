// Stand-in for the editing engine's background rendering codecs (NEE type library).
namespace NEE
{
    public enum NBR_CODEC
    {
        NBR_CODEC_DV = 0,
        NBR_CODEC_MPEG2 = 1,
    }
}
