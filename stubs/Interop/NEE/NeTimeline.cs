// Stand-in for the editing engine's COM timeline interface (NEE type library): the groups and length of a timeline.
namespace NEE
{
    public interface NeTimeline
    {
        long Duration { get; }

        int GroupsCount { get; }

        NeTimelineGroup GetGroup(int index);
    }
}
