// Stand-in for the editing engine's COM timeline group interface (NEE type library): a group's kind and output format.
namespace NEE
{
    public interface NeTimelineGroup
    {
        TLGroupType Type { get; }

        TLOutputFormat OutputFormat { get; set; }
    }
}
