// Stand-in for the editing engine's source filter interface (NEE type library): loads a timeline.
namespace NEE
{
    // Like the type library's interface, `new NeEditingEngineFilter()` creates its co-class (which here reports the engine not installed).
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("6F1B2C8E-5A43-4C8B-9E27-0E1D4B7A9C31")]
    [System.Runtime.InteropServices.CoClass(typeof(NeEditingEngineFilterClass))]
    public interface NeEditingEngineFilter
    {
        void LoadTimeline(NeTimeline timeline);
    }
}
