// Stand-in for the editing engine filter's output pin interface (NEE type library): the pin renders one group of the timeline.
namespace NEE
{
    public interface INeEditingEnginePin
    {
        /// <summary>
        /// Replaces the timeline group the pin renders (after the timeline changed).
        /// </summary>
        void UpdateTimelineGroup(NeTimelineGroup group);
    }
}
