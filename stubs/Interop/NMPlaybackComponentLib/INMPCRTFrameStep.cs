// Stand-in for the NMPlaybackComponent COM type library (the preview player): frame stepping.
namespace NMPlaybackComponentLib
{
    public interface INMPCRTFrameStep
    {
        bool FrameStepCanGoForward();
        bool FrameStepCanGoBackward();
    }
}
