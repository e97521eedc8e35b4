using System;
using System.Windows;

namespace SelleVan.Common
{
    /// <summary>
    /// Handed to <see cref="IDragBeginHandler.OnDragBegin"/>: the element a drag starts from and where the mouse went down.
    /// </summary>
    public class DragBeginEventArgs : EventArgs
    {
        public DragBeginEventArgs(object dragSource, Point startPoint)
        {
            DragSource = dragSource;
            StartPoint = startPoint;
        }

        public object DragSource { get; private set; }

        public Point StartPoint { get; private set; }
    }
}
