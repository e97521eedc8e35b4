// Stand-in for the editing engine's UndoRedoRidBlackEdgeEventArgs: an undo or redo changed the black bar removal of the movie.

using System;
using SelleVan.MovieOption.Interface;

namespace SelleVan.Editing
{
    public class UndoRedoRidBlackEdgeEventArgs : EventArgs
    {
        public UndoRedoRidBlackEdgeEventArgs(IMovieSetting oldSetting, IMovieSetting newSetting)
        {
            OldSetting = oldSetting;
            NewSetting = newSetting;
        }

        public IMovieSetting OldSetting { get; private set; }

        public IMovieSetting NewSetting { get; private set; }

        public bool IsNeedCalculateBlackBars { get; set; }
    }
}
