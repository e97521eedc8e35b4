// Stand-in for the editing engine's MovieEditToolChangedEventArgs: the edit tool before and after the change.

using System;

namespace SelleVan.Editing
{
    public class MovieEditToolChangedEventArgs : EventArgs
    {
        public MovieEditToolChangedEventArgs(EditToolType oldTool, EditToolType newTool)
        {
            OldTool = oldTool;
            NewTool = newTool;
        }

        public EditToolType OldTool { get; private set; }

        public EditToolType NewTool { get; private set; }
    }
}
