// Stand-in for the NMPlaybackComponent COM type library (the preview player): rendering modes.
namespace NMPlaybackComponentLib
{
    public interface INMPCRTRenderingModeControl
    {
        int GetRenderingModeCount();
        string GetRenderingModeByIndex(int index);
        void SetCurrentRenderingMode(string mode, object reserved);
    }
}
