// Stand-in for the NMCoFoundation COM event queue: where the player posts its events.
namespace NMCoFoundationLib
{
    public interface INMCFEventQueue
    {
        bool GetNonBlockingMode();
        bool HasEvents();
        INMCFEvent PeekEvent();
        void PushEvent(INMCFEvent coreEvent);
        void SetNonBlockingMode(bool vbNonBLockingMode);
        INMCFEvent WaitEvent(int nTimeOutMillis);
    }
}
