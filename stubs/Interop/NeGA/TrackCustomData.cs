// Stand-in for the analytics library's custom data item: keeps the slot and value set on it.
namespace NeGA
{
    public class TrackCustomData : TrackItem
    {
        public int Position { get; set; }
        public string Value { get; set; }
    }
}
