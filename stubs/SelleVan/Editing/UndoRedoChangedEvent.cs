// Stand-in for the editing engine's UndoRedoChangedEvent: raised when what can be undone or redone changed.

using System;
using SelleVan.Common;

namespace SelleVan.Editing
{
    public class UndoRedoChangedEvent : CompositeWpfEvent<EventArgs>
    {
    }
}
