/*
 * Code-behind for the title selection view, a three-column grid with a left pane, a splitter
 * column and a right pane. The splitter handlers drag the boundary by resizing only the right
 * column, which leaves the left column to take the remaining star space. The three mouse handlers
 * share _startPoint and must run in the order down, move, up. The size handler keeps the splitter
 * in place when the window shrinks while the left pane is already at its minimum width.
 */
using Ellemex.Recode.Controlling;
using Ellemex.Recode.Helper;
using Ellemex.Recode.MediaInfo;
using Ellemex.Recode.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Encoding.PTT.MediaSource;

namespace Ellemex.Recode.Controls
{
    /// <summary>
    /// Interaktionslogik für TitleSelectionControl.xaml
    /// </summary>
    public partial class TitleSelectionControl
    {
        /// <summary>
        /// Last accepted drag position relative to parentGrid. It is set on mouse down and advanced
        /// only when a move is applied.
        /// </summary>
        private Point _startPoint;

        public TitleSelectionControl()
        {
            this.InitializeComponent();
            //subscribe to the size changed event
            this.SizeChanged += TitleSelectionControl_SizeChanged;
        }

        /// <summary>
        /// Runs on every resize but acts only when the width shrinks.
        /// </summary>
        void TitleSelectionControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!e.WidthChanged)
            {
                return;
            }

            if (e.NewSize.Width < e.PreviousSize.Width)
            {
                // Column 0 is the left pane, 1 the splitter and 2 the right pane.
                ColumnDefinitionCollection ccol = this.parentGrid.ColumnDefinitions;
                //check if left column is smaller than min or equal to min
                if (ccol[0].ActualWidth <= ccol[0].MinWidth)
                {
                    //the right width must be changed also, to keep the splitter position
                    ccol[2].Width = new GridLength(Math.Max(0, e.NewSize.Width - ccol[1].ActualWidth - ccol[0].ActualWidth));
                }
            }
        }

        #region Splitter
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records where the drag begins. Capturing the mouse keeps move and up events coming
            // even when the pointer leaves the splitter. Handling the event stops it from routing
            // further.
            _startPoint = e.GetPosition(parentGrid);
            this.splitterGrid.CaptureMouse();
            e.Handled = true;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ColumnDefinitionCollection ccol = this.parentGrid.ColumnDefinitions;

                Point currentPoint = e.GetPosition(parentGrid);
                // Dragging left makes currentPoint.X smaller and the right pane wider. For
                // example, start 300 and current 290 add 10 to the right width.
                double newRightWidth = ccol[2].ActualWidth + _startPoint.X - currentPoint.X;
                // The move is applied only if the right pane stays at or above its minimum and the
                // remaining left width stays at or above its minimum.
                if (newRightWidth >= ccol[2].MinWidth && (this.parentGrid.ActualWidth - newRightWidth - ccol[1].ActualWidth) >= ccol[0].MinWidth)
                {
                    ccol[2].Width = new GridLength(newRightWidth);
                    // _startPoint advances only on an accepted move, so a rejected move is
                    // measured again from the last accepted point.
                    _startPoint = currentPoint;
                }
            }
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the drag. Without this release the splitter would keep the mouse captured.
            this.splitterGrid.ReleaseMouseCapture();
        }

        #endregion
    }
}
