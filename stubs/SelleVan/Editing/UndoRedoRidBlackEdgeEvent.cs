// Stand-in for the editing engine's UndoRedoRidBlackEdgeEvent: raised when an undo or redo changed the black bar removal.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class UndoRedoRidBlackEdgeEvent : CompositeWpfEvent<UndoRedoRidBlackEdgeEventArgs>
    {
    }
}
