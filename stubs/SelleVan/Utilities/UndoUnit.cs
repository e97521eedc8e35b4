// Stand-in for the editor's undo unit: one step an undo history can take back and do again.

namespace SelleVan.Utilities.UndoRedo
{
    public abstract class UndoUnit
    {
        public abstract void Undo();

        public abstract void Redo();
    }
}
