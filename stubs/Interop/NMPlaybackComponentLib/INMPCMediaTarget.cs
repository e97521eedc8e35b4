// Stand-in for the NMPlaybackComponent COM type library (the preview player): where the player draws.
namespace NMPlaybackComponentLib
{
    public interface INMPCMediaTarget
    {
    }
}
