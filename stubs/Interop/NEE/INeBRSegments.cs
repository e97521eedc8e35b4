// Stand-in for the editing engine's background rendering segment enumerator (NEE type library).
namespace NEE
{
    public interface INeBRSegments
    {
        void Reset();

        bool MoveNext();

        INeBRSegment Current { get; }
    }
}
