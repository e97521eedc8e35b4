// Stand-in for the editing engine's EditingSwitchViewModeEvent: raised when the editor switched between easy and expert view.

using System;
using SelleVan.Common;

namespace SelleVan.Editing
{
    public class EditingSwitchViewModeEvent : CompositeWpfEvent<EventArgs>
    {
    }
}
