// Stand-in for the editor's ActionUndoUnit<T>: runs a refresh action with its argument whenever its step is undone or redone.

using System;

namespace SelleVan.Utilities.UndoRedo
{
    public class ActionUndoUnit<T> : UndoUnit
    {
        private readonly Action<T> _action;
        private readonly T _argument;

        public ActionUndoUnit(Action<T> action, T argument)
        {
            _action = action;
            _argument = argument;
        }

        public void Run()
        {
            if (_action != null)
            {
                _action(_argument);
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
