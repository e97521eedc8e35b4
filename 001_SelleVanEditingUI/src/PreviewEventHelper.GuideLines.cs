using System;
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Dragging the preview's guide lines: while a line's thumb is dragged the helper keeps where the
    /// line is shown (in the grid's pixels); when the drag ends the line's model takes the new place as a
    /// fraction of the frame (0 = left/top edge, 1 = right/bottom edge). A line dropped outside the frame
    /// is removed.
    /// </summary>
    public partial class PreviewEventHelper
    {
        /// <summary>
        /// The grid the guide lines are drawn in (set by the preview view); mouse positions are read against it.
        /// </summary>
        public Grid GuideLineGrid { get; set; }

        /// <summary>
        /// The size of the movie frame inside GuideLineGrid, centred in it; empty = the frame fills the grid.
        /// </summary>
        public Size GuideLineFrameSize { get; set; }

        /// <summary>
        /// Where the dragged horizontal line is shown (grid pixels); null when no horizontal line is being dragged.
        /// </summary>
        public double? DraggingHorGuideLinePosition { get; private set; }

        /// <summary>
        /// Where the dragged vertical line is shown (grid pixels); null when no vertical line is being dragged.
        /// </summary>
        public double? DraggingVerGuideLinePosition { get; private set; }

        /// <summary>
        /// Raised when a dragged line's shown place changes or the drag ends.
        /// </summary>
        public event EventHandler GuideLineUIChanged;

        public void UpdateHorGuideLineUI(double y, bool isDragging)
        {
            DraggingHorGuideLinePosition = isDragging ? (double?)y : null;
            OnGuideLineUIChanged();
        }

        public void UpdateVerGuideLineUI(double x, bool isDragging)
        {
            DraggingVerGuideLinePosition = isDragging ? (double?)x : null;
            OnGuideLineUIChanged();
        }

        public void MoveHorGuideLine(GuideLineViewModel guideLine, double x, double y)
        {
            double gridHeight = GuideLineGrid != null ? GuideLineGrid.ActualHeight : 0;
            MoveGuideLine(guideLine, y, gridHeight, GuideLineFrameSize.IsEmpty ? 0 : GuideLineFrameSize.Height);
        }

        public void MoveVerGuideLine(GuideLineViewModel guideLine, double x, double y)
        {
            double gridWidth = GuideLineGrid != null ? GuideLineGrid.ActualWidth : 0;
            MoveGuideLine(guideLine, x, gridWidth, GuideLineFrameSize.IsEmpty ? 0 : GuideLineFrameSize.Width);
        }

        /// <summary>
        /// The fraction of the frame at <paramref name="pixel"/> of a grid <paramref name="gridLength"/> long
        /// holding a centred frame <paramref name="frameLength"/> long (0: the frame fills the grid).
        /// </summary>
        public static double ToGuideLinePosition(double pixel, double gridLength, double frameLength)
        {
            if (frameLength <= 0)
            {
                frameLength = gridLength;
            }
            if (frameLength <= 0)
            {
                return double.NaN;
            }
            return (pixel - (gridLength - frameLength) / 2) / frameLength;
        }

        private void MoveGuideLine(GuideLineViewModel guideLine, double pixel, double gridLength, double frameLength)
        {
            if (guideLine == null)
            {
                return;
            }
            double position = ToGuideLinePosition(pixel, gridLength, frameLength);
            if (double.IsNaN(position))
            {
                return;
            }
            if (position < 0 || position > 1)
            {
                guideLine.RemoveSelf();
            }
            else
            {
                guideLine.Position = position;
            }
        }

        private void OnGuideLineUIChanged()
        {
            EventHandler handler = GuideLineUIChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
