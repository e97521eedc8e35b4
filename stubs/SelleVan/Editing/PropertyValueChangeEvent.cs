// Stand-in for the editing engine's PropertyValueChangeEvent: raised while an effect property changes.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class PropertyValueChangeEvent : CompositeWpfEvent<PropertyValueChangeEventArgs>
    {
    }
}
