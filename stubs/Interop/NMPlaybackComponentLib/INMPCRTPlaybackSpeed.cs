// Stand-in for the NMPlaybackComponent COM type library (the preview player): playback speed.
namespace NMPlaybackComponentLib
{
    public interface INMPCRTPlaybackSpeed
    {
        bool CanSetPlaybackSpeed(double speed);
        double GetCurrentPlaybackSpeed();
        double GetNearestPossiblePlaybackSpeed(double speed);
        bool IsValidPlaybackSpeed(double speed);
    }
}
