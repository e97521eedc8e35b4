// Stand-in for the editing engine's PreTrimActionEvent: raised when a trim finished.

using SelleVan.Common;

namespace SelleVan.Preview.Interface
{
    public class PreTrimActionEvent : CompositeWpfEvent<PreTrimActionEventArgs>
    {
    }
}
