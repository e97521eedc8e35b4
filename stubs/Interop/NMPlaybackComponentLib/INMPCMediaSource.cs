// Stand-in for the NMPlaybackComponent COM type library (the preview player): a media source the player plays.
namespace NMPlaybackComponentLib
{
    public interface INMPCMediaSource
    {
    }
}
