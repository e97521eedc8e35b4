// Stand-in for the editing engine's StartChangeSkinEvent: raised before the application skin changes.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class StartChangeSkinEvent : CompositeWpfEvent<StartChangeSkinEventArgs>
    {
    }
}
