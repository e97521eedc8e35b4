// Stand-in for the NMPlaybackComponent COM type library (the preview player): play and pause.
namespace NMPlaybackComponentLib
{
    public interface INMPCRTPlayback
    {
        bool IsPaused();
        bool IsStopped();
        void Pause();
        void Play();
    }
}
