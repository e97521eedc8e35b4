// Stand-in for the NMPlaybackComponent COM type library (the preview player): audio and subtitle selection.
namespace NMPlaybackComponentLib
{
    public interface INMPCRTElementSelectionProvider
    {
        bool TrySelectSubtitle(int index);
    }
}
