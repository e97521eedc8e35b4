// Stand-in for the NMPlaybackComponent COM type library (the preview player): the event queue of the player's setup.
namespace NMPlaybackComponentLib
{
    public interface INMPCSetupEventQueue
    {
        void SetupEventQueue(NMCoFoundationLib.INMCFEventQueue eventQueue, object reserved);
    }
}
