// Stand-in for the editing engine's source filter interface (NEE type library): loads a timeline.
namespace NEE
{
    public interface NeEditingEngineFilter
    {
        void LoadTimeline(NeTimeline timeline);
    }
}
