// Stand-in for the analytics library's tracked item: the screen an item belongs to.
namespace NeGA
{
    public abstract class TrackItem
    {
        public string Screen { get; set; }
    }
}
