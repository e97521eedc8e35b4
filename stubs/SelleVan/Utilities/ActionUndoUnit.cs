// Stand-in for the editor's ActionUndoUnit: runs a refresh action whenever its step is committed, undone or redone.

using System;

namespace SelleVan.Utilities.UndoRedo
{
    public class ActionUndoUnit : UndoUnit
    {
        private readonly Action _action;

        public ActionUndoUnit(Action action)
        {
            _action = action;
        }

        public void Run()
        {
            if (_action != null)
            {
                _action();
            }
        }

        public override void Undo()
        {
            Run();
        }

        public override void Redo()
        {
            Run();
        }
    }
}
