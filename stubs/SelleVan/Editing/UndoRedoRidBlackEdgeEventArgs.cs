// Stand-in for the editing engine's UndoRedoRidBlackEdgeEventArgs: an undo or redo changed the black bar removal of the movie.

using System;

namespace SelleVan.Editing
{
    public class UndoRedoRidBlackEdgeEventArgs : EventArgs
    {
        public bool IsNeedCalculateBlackBars { get; set; }
    }
}
