// Stand-in for the NMPlaybackComponent COM type library (the preview player): the media target factory.
namespace NMPlaybackComponentLib
{
    public interface NMPCMediaTargetFactory
    {
        INMPCMediaTarget CreateMediaTargetByD3DImageRendering(System.IntPtr windowHandle, INMPCD3D9SurfaceRenderingCallback callback);
        INMPCMediaTarget CreateMediaTargetByWindowHandle(System.IntPtr windowHandle);
    }
}
