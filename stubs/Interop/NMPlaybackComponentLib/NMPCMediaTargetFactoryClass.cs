// Stand-in for the NMPlaybackComponent COM type library (the preview player): the media target factory class; the player is not installed, so every target request fails.
namespace NMPlaybackComponentLib
{
    using System;

    public class NMPCMediaTargetFactoryClass : NMPCMediaTargetFactory
    {
        public INMPCMediaTarget CreateMediaTargetByD3DImageRendering(IntPtr windowHandle, INMPCD3D9SurfaceRenderingCallback callback) { throw NotInstalled.Error(); }
        public INMPCMediaTarget CreateMediaTargetByWindowHandle(IntPtr windowHandle) { throw NotInstalled.Error(); }
    }
}
