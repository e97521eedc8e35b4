// Stand-in for the editing engine's MovieEditToolChangedEventArgs: the edit tool changed (no listener reads to which).

using System;

namespace SelleVan.Editing
{
    public class MovieEditToolChangedEventArgs : EventArgs
    {
        public MovieEditToolChangedEventArgs(EditToolType oldTool, EditToolType newTool)
        {
        }
    }
}
