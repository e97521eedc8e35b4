// Stand-in for the analytics library's page view item: keeps the page address set on it.
namespace NeGA
{
    public class TrackPageView : TrackItem
    {
        public string PageUrl { get; set; }
    }
}
