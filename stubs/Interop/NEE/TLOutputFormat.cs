// Stand-in for the editing engine's timeline output format (NEE type library): the video format of a group.
namespace NEE
{
    public struct TLOutputFormat
    {
        public TLVideoFormat VideoFormat;
    }
}
