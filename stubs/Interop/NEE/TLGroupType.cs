// Stand-in for the editing engine's timeline group kinds (NEE type library); callers spell the video kind both ways.
namespace NEE
{
    public enum TLGroupType
    {
        VIDEO = 0,
        Video = VIDEO,
    }
}
