using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Scrolls an items control while a point dragged inside it nears or passes an edge, and tells
    /// how far it scrolled, so a rectangle started before the scroll can be moved with the content.
    /// </summary>
    public class AutoScroller
    {
        private const double EdgeSize = 20d;
        private const double Step = 16d;
        private readonly ScrollViewer _scrollViewer;
        private readonly ItemsControl _itemsControl;
        private double _startHorizontal;
        private double _startVertical;
        private bool _isEnabled;

        public AutoScroller(ItemsControl itemsControl)
        {
            _itemsControl = itemsControl;
            _scrollViewer = FindScrollViewer(itemsControl);
        }

        public event EventHandler<OffsetChangedEventArgs> OffsetChanged;

        /// <summary>
        /// When true, an offset change counts in items rather than in pixels (a scroll viewer that
        /// scrolls by item).
        /// </summary>
        public bool IsOffsetEqualToItemsSize { get; set; }

        /// <summary>
        /// Enabling starts a drag: offsets are counted from here.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                if (value && _scrollViewer != null)
                {
                    _startHorizontal = _scrollViewer.HorizontalOffset;
                    _startVertical = _scrollViewer.VerticalOffset;
                }
            }
        }

        /// <summary>
        /// Scrolls one step toward the edge the point is near or past.
        /// </summary>
        public void Update(Point point)
        {
            if (!_isEnabled || _scrollViewer == null || _itemsControl == null)
            {
                return;
            }
            double oldH = _scrollViewer.HorizontalOffset;
            double oldV = _scrollViewer.VerticalOffset;
            if (point.Y < EdgeSize)
            {
                _scrollViewer.ScrollToVerticalOffset(oldV - Step);
            }
            else if (point.Y > _itemsControl.ActualHeight - EdgeSize)
            {
                _scrollViewer.ScrollToVerticalOffset(oldV + Step);
            }
            if (point.X < EdgeSize)
            {
                _scrollViewer.ScrollToHorizontalOffset(oldH - Step);
            }
            else if (point.X > _itemsControl.ActualWidth - EdgeSize)
            {
                _scrollViewer.ScrollToHorizontalOffset(oldH + Step);
            }
            _scrollViewer.UpdateLayout();
            double dh = _scrollViewer.HorizontalOffset - oldH;
            double dv = _scrollViewer.VerticalOffset - oldV;
            if ((dh != 0 || dv != 0) && OffsetChanged != null)
            {
                OffsetChanged(this, new OffsetChangedEventArgs(dh, dv));
            }
        }

        /// <summary>
        /// Where a point taken when the drag started lies now, after the content scrolled.
        /// </summary>
        public Point TranslatePoint(Point startPoint)
        {
            if (_scrollViewer == null)
            {
                return startPoint;
            }
            return new Point(startPoint.X - (_scrollViewer.HorizontalOffset - _startHorizontal),
                             startPoint.Y - (_scrollViewer.VerticalOffset - _startVertical));
        }

        private static ScrollViewer FindScrollViewer(DependencyObject element)
        {
            if (element == null)
            {
                return null;
            }
            ScrollViewer viewer = element as ScrollViewer;
            if (viewer != null)
            {
                return viewer;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                viewer = FindScrollViewer(VisualTreeHelper.GetChild(element, i));
                if (viewer != null)
                {
                    return viewer;
                }
            }
            return null;
        }
    }
}
