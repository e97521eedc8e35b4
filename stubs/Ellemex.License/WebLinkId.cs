// Stand-in for the licence system's web link ids: the pages the licence system would open (it has no addresses here).
namespace Ellemex.License
{
    public enum WebLinkId
    {
        None = 0,
        Ellemex_On_The_Web,
        OnlineTutorials_Video,
        Content_DVD_Video,
    }
}
