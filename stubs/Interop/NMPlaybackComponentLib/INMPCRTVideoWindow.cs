// Stand-in for the NMPlaybackComponent COM type library (the preview player): the video window.
namespace NMPlaybackComponentLib
{
    public interface INMPCRTVideoWindow
    {
        void SetWindowHandle(System.IntPtr handle);
    }
}
