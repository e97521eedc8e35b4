// Stand-in for one segment of the editing engine's background rendering (NEE type library).
namespace NEE
{
    public interface INeBRSegment
    {
        long StartTime { get; }

        long EndTime { get; }

        long RenderingPosition { get; }

        int RenderingState { get; }
    }
}
