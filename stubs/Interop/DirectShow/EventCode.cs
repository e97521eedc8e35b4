// Stand-in for the DirectShow graph event codes: the codes the players read from the graph's event queue.
namespace SelleVan.Common.Interop
{
    public enum EventCode
    {
        Complete = 0x01,
        UserAbort = 0x02,
        ErrorAbort = 0x03,
        Paused = 0x0E,
    }
}
