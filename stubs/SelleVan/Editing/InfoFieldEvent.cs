// Stand-in for the editing engine's InfoFieldEvent: raised to show, add or hide messages in the editor's info field.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class InfoFieldEvent : CompositeWpfEvent<InfoFieldEventArgs>
    {
    }
}
