// Stand-in for the NMPlaybackComponent COM type library (the preview player): the callback that receives rendered D3D surfaces.
namespace NMPlaybackComponentLib
{
    public interface INMPCD3D9SurfaceRenderingCallback
    {
        void RenderSurface(object pSurface);
    }
}
