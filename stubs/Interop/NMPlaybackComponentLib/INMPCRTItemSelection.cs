// Stand-in for the NMPlaybackComponent COM type library (the preview player): the current sub item (track).
namespace NMPlaybackComponentLib
{
    public interface INMPCRTItemSelection
    {
        int GetCurrentSubItem();
    }
}
