// Stand-in for the editing engine's PropertyExpandTabEvent: published to ask the effect palette to open its property tab (an item was selected).

using System;
using SelleVan.Common;

namespace SelleVan.Editing
{
    public class PropertyExpandTabEvent : CompositeWpfEvent<EventArgs>
    {
    }
}
