// Stand-in for the NMPlaybackComponent COM type library (the preview player): D3D surface rendering.
namespace NMPlaybackComponentLib
{
    public interface INMPCRTD3D9SurfaceRendering
    {
        void SetReferenceWindow(System.IntPtr windowHandle);
        void SetReferenceResolution(tagSIZE resolution);
    }
}
