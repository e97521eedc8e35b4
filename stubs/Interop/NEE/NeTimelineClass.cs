// Stand-in for the editing engine's COM timeline class (NEE type library): creating one fails as on a machine without the engine.
namespace NEE
{
    public class NeTimelineClass : NeTimeline
    {
        public NeTimelineClass()
        {
            throw NeComStandIn.NotRegistered("NeTimeline");
        }

        public long Duration
        {
            get { return 0; }
        }

        public int GroupsCount
        {
            get { return 0; }
        }

        public NeTimelineGroup GetGroup(int index)
        {
            return null;
        }

        public void AddGroup(NeTimelineGroup group)
        {
        }
    }
}
