// Stand-in for the editor's model undo unit: the model records how to take a change back and how to do it again.

using System;

namespace SelleVan.Utilities.UndoRedo
{
    public class DelegateUndoUnit : UndoUnit
    {
        private readonly Action _undo;
        private readonly Action _redo;

        public DelegateUndoUnit(Action undo, Action redo)
        {
            _undo = undo;
            _redo = redo;
        }

        public override void Undo()
        {
            _undo();
        }

        public override void Redo()
        {
            _redo();
        }
    }
}
