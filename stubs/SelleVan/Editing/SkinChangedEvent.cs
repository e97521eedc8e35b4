// Stand-in for the editing engine's SkinChangedEvent: raised when the skin changes.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class SkinChangedEvent : CompositeWpfEvent<SkinChangedEventArgs>
    {
    }
}
