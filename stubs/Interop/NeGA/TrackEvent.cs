// Stand-in for the analytics library's event item: keeps the category, action, label and value set on it.
namespace NeGA
{
    public class TrackEvent : TrackItem
    {
        public string Category { get; set; }
        public string Action { get; set; }
        public string Label { get; set; }
        public long Value { get; set; }
    }
}
