// Stand-in for the editing engine's PropertyActionEvent: raised to drive the property panel.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class PropertyActionEvent : CompositeWpfEvent<PropertyActionEventArgs>
    {
    }
}
