// Stand-in for the NMPlaybackComponent COM type library (the preview player): a size in pixels.
namespace NMPlaybackComponentLib
{
    public struct tagSIZE
    {
        public int cx;
        public int cy;
    }
}
