// Stand-in for the NMPlaybackComponent COM type library (the preview player): seeking.
namespace NMPlaybackComponentLib
{
    public interface INMPCRTSeeking
    {
        bool CanSeek();
        long GetCurrentPosition();
        long GetDuration();
        void SeekToPosition(System.TimeSpan position);
    }
}
