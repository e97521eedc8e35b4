using System;
using System.Windows;
using System.Windows.Input;


namespace SelleVan.Common
{
    /// <summary>
    /// Starts drags: the counterpart of DragDropHelper for drag sources (IDragBeginHandler).
    /// </summary>
    public class DragBeginHelper
    {
        #region Fields

        public static readonly DependencyProperty DragBeginHandlerProperty =
            DependencyProperty.RegisterAttached("DragBeginHandler", typeof(IDragBeginHandler), typeof(DragBeginHelper),
                                                new FrameworkPropertyMetadata((IDragBeginHandler)null,
                                                    new PropertyChangedCallback(OnDragBeginHandlerPropertyChanged)));

        /// <summary>
        /// Holds the one helper attached to each element.
        /// </summary>
        private static readonly DependencyProperty DragBeginHelperProperty =
            DependencyProperty.RegisterAttached("DragBeginHelper", typeof(DragBeginHelper), typeof(DragBeginHelper));

        private FrameworkElement _source;
        private IDragBeginHandler _handler;
        private bool _isMouseDown;
        private Point _startPoint;
        private bool _isDragging;
        private bool _isAdornerTaken;
        private DragAdorner _dragAdorner;

        #endregion


        #region Method

        public static IDragBeginHandler GetDragBeginHandler(DependencyObject d)
        {
            return (IDragBeginHandler)d.GetValue(DragBeginHandlerProperty);
        }

        public static void SetDragBeginHandler(DependencyObject d, IDragBeginHandler value)
        {
            d.SetValue(DragBeginHandlerProperty, value);
        }

        /// <summary>
        /// A helper is created once per element, when it first gets a handler; later changes only
        /// swap the handler, so the mouse events are never subscribed twice. A null handler starts
        /// no drag.
        /// </summary>
        public static void OnDragBeginHandlerPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement sourceElement = target as FrameworkElement;
            if (sourceElement != null)
            {
                IDragBeginHandler handler = e.NewValue as IDragBeginHandler;
                DragBeginHelper helper = (DragBeginHelper)sourceElement.GetValue(DragBeginHelperProperty);
                if (helper == null)
                {
                    if (handler != null)
                    {
                        sourceElement.SetValue(DragBeginHelperProperty, new DragBeginHelper(sourceElement, handler));
                    }
                }
                else
                {
                    helper._handler = handler;
                }
            }
        }

        #endregion


        #region ctor

        private DragBeginHelper(FrameworkElement source, IDragBeginHandler handler)
        {
            this._handler = handler;
            this._source = source;

            source.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
            source.PreviewMouseMove += DragSource_PreviewMouseMove;
            source.GiveFeedback += DragSource_GiveFeedback;
        }

        #endregion


        #region event handle

        void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isMouseDown = true;
            _startPoint = e.GetPosition(_source);
        }

        /// <summary>
        /// Once the mouse has moved past the system drag distance with the left button held, the
        /// handler begins the drag. Its OnDragBegin usually runs DragDrop.DoDragDrop, which returns
        /// only when the drop is done or cancelled; the adorner it showed is removed then.
        /// </summary>
        void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isMouseDown)
            {
                return;
            }
            if (e.LeftButton != MouseButtonState.Pressed || _handler == null)
            {
                _isMouseDown = false;
                return;
            }
            Point pt = e.GetPosition(_source);
            if (Math.Abs(pt.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(pt.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                // One press begins one drag.
                _isMouseDown = false;
                _isDragging = true;
                _isAdornerTaken = false;
                try
                {
                    _handler.OnDragBegin(new DragBeginEventArgs(_source, _startPoint));
                }
                finally
                {
                    _isDragging = false;
                    if (_dragAdorner != null)
                    {
                        _dragAdorner.Detach();
                        _dragAdorner = null;
                    }
                }
            }
        }

        /// <summary>
        /// Raised on the drag source while its drag runs. The adorner is taken from the handler on
        /// the first feedback, after OnDragBegin has set up the drag, and moved to the handler's
        /// offset each time; the handler then sets the cursor.
        /// </summary>
        void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (!_isDragging || _handler == null)
            {
                return;
            }
            if (!_isAdornerTaken)
            {
                _isAdornerTaken = true;
                _dragAdorner = _handler.DragAdorner;
            }
            if (_dragAdorner != null)
            {
                bool isVisible = true;
                Point offset = _handler.GetRelativeOffset(ref isVisible);
                _dragAdorner.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
                _dragAdorner.TopLeftPoint = offset;
            }
            _handler.OnGiveFeedback(e);
        }

        #endregion
    }
}
