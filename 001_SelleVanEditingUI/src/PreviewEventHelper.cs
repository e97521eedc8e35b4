/*
 * Routes mouse, drag and drop input from the preview panel into the preview view model and the
 * timeline. The constructor wires the playback slider, the jog/shuttle wheel, click selection and
 * the context menu. AttachUI and DetachUI add and remove the tilt-shift overlay handlers, whose
 * drags write normalized center, size, distance and angle values back to the view model inside
 * undo units. The drag-and-drop callbacks share highlight state: DragEnter and DragOver find the
 * topmost placeholder under the pointer and adorn it, and Drop replaces that placeholder with the
 * dragged asset or timeline item. The leave and cancel callbacks, and the end of Drop, restore the
 * drag source's adorner flag.
 */
using SelleVan.EditingUI;
using SelleVan.Editing;
using Track = SelleVan.Editing.Track;
using SelleVan.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.Windows.Documents;
using WF = System.Windows.Forms;
using SelleVan.Movie.Interface;
using System.Windows.Controls.Primitives;
using System.Windows.Diagnostics;
using System.Windows.Threading;
using SelleVan.Utilities.UndoRedo;
using SelleVan.NVResources;
using SelleVan.Assets;
using SelleVan.Assets.Interface;

namespace SelleVan.EditingUI
{
    public partial class PreviewEventHelper : IDragDropHandler
    {
        #region Variables

        /// <summary>
        /// Controls panel that is searched downward for PlayerSlider and WheelThumb and upward for
        /// the PreviewGrid ancestor.
        /// </summary>
        private FrameworkElement _controller;
        private FrameworkElement _playback;
        private PreviewViewModel _viewModel;
        /// <summary>
        /// Holds the same element as _playback. All tilt-shift parts are looked up on it by name on
        /// every event rather than cached.
        /// </summary>
        private FrameworkElement _view;
        private FrameworkElement _previewGrid;
        private Cursor AddHorGLCursor = CursorHelper.SizeNS;
        private Cursor AddVerGLCursor = CursorHelper.SizeWE;
        private Cursor NormalCursor;

        /// <summary>
        /// Slider value where a background-thumb drag began. DragDelta adds the scaled horizontal
        /// change to this fixed value, so the seek target is measured from the drag's start and
        /// does not build up across events.
        /// </summary>
        private double _startValue;
        /// <summary>
        /// Play position that the jog offset is measured from. It is set when a wheel drag starts
        /// and rebased after the pointer comes back from shuttle mode.
        /// </summary>
        private long _startWheelValue;
        /// <summary>
        /// True while the pointer is outside the wheel during a drag, so playback is driven by a
        /// shuttle speed instead of direct seeks. It is cleared when the pointer returns to the
        /// wheel and when the drag completes.
        /// </summary>
        private bool _shuttled;
        /// <summary>
        /// Last wheel seen in DragDelta, kept so OnCurrentPlayPositionChanged can move it while
        /// shuttling.
        /// </summary>
        private WheelThumb _wheel;

        /// <summary>
        /// Shuttle speeds ordered by how far the pointer is past the wheel edge, one entry per
        /// LargeChangePixel step. The sign comes from the side the pointer is on, and distances
        /// beyond the last step stay at the last entry.
        /// </summary>
        List<double> _shuttleValues = new List<double>() { 0.5, 1, 2, 4, 8, 16, 32 };

        private Slider _playerSlider;

        private FrameworkElement _playbackGrid;
        private PreviewSnapAdorner _snapAdorner;

        /// <summary>
        /// Placeholder currently highlighted as the drop target. OnDrop reads it, and the next
        /// field names the composite preview item that contains it, if any, so the right adorner
        /// layer can be cleaned later.
        /// </summary>
        private ItemPreviewViewModel _highlightPlaceholder = null;
        private ItemPreviewViewModel _highlightPlaceholderParent;
        /// <summary>
        /// Adorner added to the playback grid for a top-level placeholder. Nested highlights are
        /// not stored here; they are removed by scanning the parent's layer instead.
        /// </summary>
        private Adorner _highlightedAdorner;
        /// <summary>
        /// Result of the latest ValidateDragSource call from DragEnter or DragOver. OnDrop relies
        /// on it and does not validate again.
        /// </summary>
        private bool _isValidDropObjects;

        /// <summary>
        /// Set by the common tilt-shift mouse-down handler. Every tilt-shift MouseMove handler
        /// edits values only when this is true and the sender is the element that took the capture,
        /// so merely hovering other parts only updates cursors.
        /// </summary>
        bool isMouseCaptured;
        object capturedElement;

        /// <summary>
        /// Last pointer position on TiltShiftCanvas during a rotation drag. Each move computes the
        /// angle from here to the new point and then advances this point.
        /// </summary>
        Point startPoint;

        /// <summary>
        /// Source of an asset drag, together with its adorner flag as it was on entry. The flag is
        /// turned off while a placeholder is highlighted and put back when the highlight changes or
        /// the drag ends.
        /// </summary>
        private IDragSource dragSource;
        private bool oriDragAdornerEnabled;

        #endregion

        #region Constructor

        /// <summary>
        /// Only the view model is checked for null; controller and playback are dereferenced
        /// directly. Each named part is optional: a missing PreviewGrid, PlaybackGrid, slider,
        /// wheel or preview window just skips the wiring for it.
        /// </summary>
        public PreviewEventHelper(PreviewViewModel viewmodel, FrameworkElement controller, FrameworkElement playback)
        {
            if (viewmodel == null)
            {
                throw new ArgumentNullException();
            }

            _controller = controller;
            _playback = playback;
            _view = playback;
            _viewModel = viewmodel;
            NormalCursor = playback.Cursor;

            // AddHandler on the PreviewGrid ancestor sees clicks anywhere inside it. It does not
            // ask for handled events, so children that mark a click handled keep it from reaching
            // the selection logic.
            _previewGrid = _controller.FindParentByName("PreviewGrid");
            if (_previewGrid != null)
            {
                _previewGrid.AddHandler(FrameworkElement.MouseLeftButtonDownEvent, new System.Windows.Input.MouseButtonEventHandler(playback_MouseLeftButtonDown));
            }

            _playbackGrid = playback.FindName("PlaybackGrid") as FrameworkElement;
            if (_playbackGrid != null)
            {
                // The snap adorner is created once here, exposed through SnapAdorner, and stays on
                // the grid's adorner layer.
                _snapAdorner = new PreviewSnapAdorner(_playbackGrid);
                AdornerLayer.GetAdornerLayer(_playbackGrid).Add(_snapAdorner);
            }

            _playerSlider = controller.FindChildByName("PlayerSlider") as Slider;
            if (_playerSlider != null)
            {
                // Drags on the slider's background thumb seek playback directly.
                // bgThumb_DragStarted decides whether the drag starts from the clicked point or
                // from the current value.
                Thumb bgThumb = _playerSlider.FindChildByName("BackgroundThumb") as Thumb;
                if (bgThumb != null)
                {
                    bgThumb.DragStarted += new DragStartedEventHandler(bgThumb_DragStarted);
                    bgThumb.DragDelta += new DragDeltaEventHandler(bgThumb_DragDelta);
                    bgThumb.DragCompleted += new DragCompletedEventHandler(bgThumb_DragCompleted);
                }

                PlayerSlider slider = _playerSlider as PlayerSlider;
                if (slider != null)
                {
                    // Small increments on the custom slider step one frame through the view model
                    // instead of changing the slider value.
                    slider.IncreaseSmall += (a, b) => _viewModel.SeekToNextFrame();
                    slider.DecreaseSmall += (a, b) => _viewModel.SeekToPreviousFrame();
                }
            }

            Thumb wt = _controller.FindChildByName("WheelThumb") as Thumb;
            if (wt != null)
            {
                wt.DragStarted += new DragStartedEventHandler(WheelThumb_DragStarted);
                wt.DragDelta += new DragDeltaEventHandler(WheelThumb_DragDelta);
                wt.DragCompleted += new DragCompletedEventHandler(WheelThumb_DragCompleted);
            }

            FrameworkElement previewWindow = playback.FindName("PreviewWindow") as FrameworkElement;
            // The opening handler is attached only when a context menu is already set, because its
            // job is to fill that menu's selectable items.
            if ((previewWindow != null) && previewWindow.ContextMenu != null)
            {
                previewWindow.ContextMenuOpening += new ContextMenuEventHandler(contextMenuHolder_ContextMenuOpening);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only the tilt-shift handlers are wired here. The slider, wheel, click and context menu
        /// handlers are wired once in the constructor.
        /// </summary>
        public void AttachUI()
        {
            InitializeTiltShiftEvents();
        }

        /// <summary>
        /// Undoes the constructor and AttachUI wiring. For instance methods, removal with a new
        /// delegate works because delegates to the same method and target compare equal.
        /// </summary>
        public void DetachUI()
        {
            FinalizeTiltShiftEvents();
            if (_previewGrid != null)
            {
                _previewGrid.RemoveHandler(FrameworkElement.MouseLeftButtonDownEvent, new System.Windows.Input.MouseButtonEventHandler(playback_MouseLeftButtonDown));
            }

            if (_playerSlider != null)
            {
                Thumb bgThumb = _playerSlider.FindChildByName("BackgroundThumb") as Thumb;
                if (bgThumb != null)
                {
                    bgThumb.DragStarted -= new DragStartedEventHandler(bgThumb_DragStarted);
                    bgThumb.DragDelta-= new DragDeltaEventHandler(bgThumb_DragDelta);
                    bgThumb.DragCompleted-= new DragCompletedEventHandler(bgThumb_DragCompleted);
                }

                PlayerSlider slider = _playerSlider as PlayerSlider;
                if (slider != null)
                {
                    slider.IncreaseSmall -= (a, b) => _viewModel.SeekToNextFrame();
                    slider.DecreaseSmall -= (a, b) => _viewModel.SeekToPreviousFrame();
                }
            }

            _controller.FindParentByName("PreviewGrid");

            Thumb wt = _controller.FindChildByName("WheelThumb") as Thumb;
            if (wt != null)
            {
                wt.DragStarted -= new DragStartedEventHandler(WheelThumb_DragStarted);
                wt.DragDelta -= new DragDeltaEventHandler(WheelThumb_DragDelta);
                wt.DragCompleted -= new DragCompletedEventHandler(WheelThumb_DragCompleted);
            }

            FrameworkElement previewWindow = _playback.FindName("PreviewWindow") as FrameworkElement;
            if (previewWindow != null)
            {
                previewWindow.ContextMenuOpening -= new ContextMenuEventHandler(contextMenuHolder_ContextMenuOpening);
            }
        }

        /// <summary>
        /// Looked up by name on each read and assumes FramePreviewGrid exists; a missing element
        /// throws on access.
        /// </summary>
        public double FramePreviewHeight { get { return (this._playback.FindName("FramePreviewGrid") as FrameworkElement).ActualHeight; } }

        internal PreviewSnapAdorner SnapAdorner { get { return _snapAdorner; } }
        #endregion

        #region Drag Control

        /// <summary>
        /// The horizontal change is converted to slider units and added to _startValue. Example:
        /// width 400, Maximum 1000 and a change of 40 give 100; from a start of 250 the target is
        /// 350. The target is then floored and clamped into Minimum..Maximum before the main
        /// playback seeks.
        /// </summary>
        private void bgThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Slider slider = _playerSlider;
            double val = e.HorizontalChange;

            val = val / slider.ActualWidth * slider.Maximum;
            val = val + _startValue;
            long position = Convert.ToInt64(Math.Max(slider.Minimum, Math.Min(Math.Floor(val), slider.Maximum)));

            EditingViewSolution.PreivewView.MainPlayback.Seek(position);
        }

        /// <summary>
        /// Clicking outside the visible SliderThumb first jumps playback to the clicked point
        /// through StartSeek and drags from there. Grabbing the thumb itself drags from the current
        /// slider value. The view model's StartSeek is paired with FinishSeek on completion, and
        /// neither runs when SliderThumb is not found.
        /// </summary>
        private void bgThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            Slider slider = _playerSlider;
            if (slider != null)
            {
                Thumb thumb = slider.FindChildByName("SliderThumb") as Thumb;
                if (thumb != null)
                {
                    _viewModel.StartSeek();

                    double pos = Mouse.GetPosition(thumb).X;
                    if (pos < 0 || pos > thumb.ActualWidth)
                    {
                        _startValue = StartSeek();

                        return;
                    }
                    else
                    {
                        _startValue = slider.Value;
                    }
                }
            }
        }

        private void bgThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Slider slider = _playerSlider;
            if (slider != null)
            {
                Thumb thumb = slider.FindChildByName("SliderThumb") as Thumb;
                if (thumb != null)
                {
                    _viewModel.FinishSeek();
                }
            }
        }

        /// <summary>
        /// Maps the pointer's X across the slider width onto 0..Maximum, clamps the result, seeks,
        /// and returns the frame so it becomes the drag start value. Example: X 100 on a 400-wide
        /// slider with Maximum 1000 gives frame 250.
        /// </summary>
        private double StartSeek()
        {
            Slider slider = _playerSlider;

            double val = Mouse.GetPosition(slider).X;

            val = val / slider.ActualWidth * slider.Maximum;

            long position = Convert.ToInt64(Math.Max(slider.Minimum, Math.Min(Math.Floor(val), slider.Maximum)));

            EditingViewSolution.PreivewView.MainPlayback.Seek(position);

            return position;
        }

        /// <summary>
        /// Selects the preview item under a click at the current frame. It returns early while only
        /// tilt-shift is selected and for clicks outside the playback grid's bounds. The point is
        /// read before the dispatched work, so it is the click location.
        /// </summary>
        private void playback_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //if clicking into effect UI, skip it
            if (_viewModel.TiltShiftSelectedOnly)
            {
                return;
            }

            FrameworkElement sourceControl = _playbackGrid != null ? _playbackGrid : sender as FrameworkElement; 
            Point point = Mouse.GetPosition(sourceControl);
            if (point.X < 0 || point.Y < 0 || point.X > _playbackGrid.ActualWidth || point.Y > _playbackGrid.ActualHeight)
            {
                return;
            }

            ItemPreviewViewModel selectItem = null;
            // Preview items are refreshed first, so the hit test below uses item bounds for the
            // current frame.
            _viewModel.UpdatePreviewItems();

            bool isDoubleHit = e.ClickCount > 1 ? true : false;

            //adjust the object selection by clicking from the items from composite item
            _viewModel.Dispatcher.Invoke(DispatcherPriority.Loaded, new Action(() =>
                {
                    // This runs synchronously on the UI thread but at Loaded priority, so queued
                    // work of higher priority, such as layout, completes before the items are
                    // hit-tested.
                    List<ItemPreviewViewModel> ckItems = new List<ItemPreviewViewModel>();
                    foreach (ItemPreviewViewModel item in _viewModel.PreviewItems)
                    {
                        long pos = _viewModel.CurrentPlayPosition;
                        // An item qualifies when the current frame is in [StartTime, EndTime), it
                        // is selectable, and its helper hit-tests the point. Among several matches
                        // the lowest Index wins: items with indexes 3 and 1 both under the pointer
                        // select the one with index 1.
                        if (pos >= item.StartTime && pos < item.EndTime &&
                            item.IsSelectable && item.EventHelper != null && item.EventHelper.HitTest(point))
                        {
                            ckItems.Add(item);
                            if (selectItem == null)
                            {
                                selectItem = item;
                            }
                            else if(item.Index < selectItem.Index)
                            {
                                selectItem = item;
                            }
                        }
                    }

                    // A double click selects the top item and forwards the double click to it. A
                    // single click changes the selection only when none of the hit items is
                    // already selected, so clicking an overlapped area keeps an existing selection
                    // among them. Otherwise the top item, possibly null, becomes the selection.
                    if (isDoubleHit)
                    {
                        if (selectItem != null)
                        {
                            _viewModel.RefreshSelectedItem(selectItem);
                            selectItem.OnDoubleClick();
                        }
                    }
                    else if (!_viewModel.ContainsSelectedItem(ckItems))
                    {
                        _viewModel.RefreshSelectedItem(selectItem);
                    }
                }));
        }
        
        /// <summary>
        /// Fills SelectablePreviewItems with every item under the pointer at the current frame. It
        /// uses the same test as click selection but keeps all matches rather than the topmost,
        /// then notifies the view model so the menu can list them.
        /// </summary>
        private void contextMenuHolder_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            FrameworkElement source = _playbackGrid;
            Point point = Mouse.GetPosition(source);
            _viewModel.UpdatePreviewItems();

            //update the selectable items.
            _viewModel.Dispatcher.Invoke(DispatcherPriority.Loaded, new Action(() =>
            {
                _viewModel.SelectablePreviewItems.Clear();
                long pos = _viewModel.CurrentPlayPosition;
                foreach (ItemPreviewViewModel item in _viewModel.PreviewItems)
                {
                    if (pos >= item.StartTime && pos < item.EndTime && item.IsSelectable && item.EventHelper != null && item.EventHelper.HitTest(point))
                    {
                        _viewModel.SelectablePreviewItems.Add(item);
                    }
                }

                _viewModel.NotifySelectableChanged();

            }));
            // Marker commands re-query CanExecute so their enabled state is re-evaluated as the
            // menu opens.
            TimelineCommands.AddMarkerCommand.RaiseCanExecuteChanged();
            TimelineCommands.GoToNextMarkerCommand.RaiseCanExecuteChanged();
            TimelineCommands.GoToPrevMarkerCommand.RaiseCanExecuteChanged();
            TimelineCommands.RemoveCurrentTimeMarkerCommand.RaiseCanExecuteChanged();
            TimelineCommands.ClearAllMarkersCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region Wheel Event

        /// <summary>
        /// Inside the wheel the drag jogs: the pixel change divided by SmallChangePixel, rounded,
        /// is a frame offset from _startWheelValue. Outside the wheel it shuttles: the distance
        /// past the nearer edge picks a speed from _shuttleValues.
        /// </summary>
        private void WheelThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            WheelThumb wheel = sender as WheelThumb;
            if (wheel != null)
            {
                _wheel = wheel;
                double x = Mouse.GetPosition(wheel).X;
                if (x >= 0 && x <= wheel.ActualWidth)
                {
                    // Example: with SmallChangePixel 5, a change of 23 pixels rounds 4.6 to 5, so
                    // from a start of 100 the target is frame 105.
                    long seekTime = Convert.ToInt32(Math.Round(e.HorizontalChange / wheel.SmallChangePixel));

                    // Coming back from shuttle rebases the start so the current drag offset maps
                    // to the current position. The first jog event back therefore does not seek,
                    // and later movement is relative to where shuttling left playback.
                    if (_shuttled)
                    {
                        _startWheelValue = _viewModel.CurrentPlayPosition - seekTime;
                        _shuttled = false;
                    }

                    long checkValue = _startWheelValue + seekTime;

                    // Seeks only within 0..TotalDuration and only when the target differs from the
                    // current frame. Repeated events at the same offset, and targets past either
                    // end, neither seek nor move the wheel.
                    if (checkValue >= 0 && checkValue <= _viewModel.TotalDuration && checkValue != _viewModel.CurrentPlayPosition)
                    {
                        EditingViewSolution.PreivewView.MainPlayback.Seek(checkValue);

                        wheel.Move(seekTime);
                    }
                }
                else
                {
                    // Example: with LargeChangePixel 50, a pointer 130 pixels left of the wheel
                    // gives xValue -130, index floor(130 / 50) = 2 and a speed of 2 × -1 = -2. Any
                    // distance of 300 pixels or more uses the last entry, 32.
                    _shuttled = true;
                    double xValue = 0;
                    if (x < 0)
                    {
                        xValue = x;
                    }
                    else
                    {
                        xValue = x - wheel.ActualWidth;
                    }
                    int direction = xValue < 0 ? -1 : 1;

                    int index = Convert.ToInt32(Math.Floor(Math.Abs(xValue) / wheel.LargeChangePixel));
                    index = Math.Min(index, _shuttleValues.Count - 1);
                    double shutterValue = _shuttleValues[index] * direction;

                    _viewModel.Shuttle(shutterValue);
                }
            }
        }

        /// <summary>
        /// Public hook for position changes. While shuttling, it moves the last-used wheel one step
        /// per actual change, because the wheel gets no jog seeks in that mode.
        /// </summary>
        public void OnCurrentPlayPositionChanged(long oldValue, long newValue)
        {
            if (_shuttled && _wheel != null && newValue != oldValue)
            {
                _wheel.Move(1);
            }
        }

        /// <summary>
        /// Pauses running playback, records the starting position and saves the volume.
        /// DragCompleted restores the volume and ends shuttling, so the two handlers must stay
        /// paired.
        /// </summary>
        private void WheelThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (this._viewModel.PlaybackState == PlaybackState.Running)
                this._viewModel.Pause();

            _startWheelValue = _viewModel.CurrentPlayPosition;

            _viewModel.SaveVolume();
        }

        /// <summary>
        /// Records a tracking event for the gesture, then ends shuttle mode on the view model and
        /// restores the volume saved at drag start.
        /// </summary>
        private void WheelThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 4", "Jog / Shuttle", "General", "Editing screen");

            _viewModel.FinishShuttle();
            _viewModel.RestoreVolume();
            _shuttled = false;
        }

        #endregion

        #region Tilt-Shift Helper

        /// <summary>
        /// Shared mouse-down for the tilt-shift shapes. Capturing the mouse keeps move and
        /// button-up events coming to this shape even after the pointer leaves its thin outline,
        /// and the recorded sender limits editing to it. Marking the event handled stops it
        /// reaching later bubbling handlers that do not ask for handled events, such as the one
        /// added to PreviewGrid.
        /// </summary>
        void TiltShift_CommonMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Mouse.Capture(sender as IInputElement);
            isMouseCaptured = true;
            capturedElement = sender;

            // Opens an undo unit covering the effect's time range, which button-up commits.
            // History can be null; then drags change values without any undo unit, and button-up
            // commits nothing.
            if (_viewModel.History != null)
            {
                _viewModel.History.Start("UndoUnit_TiltShiftMouseDown",
                    new ActionUndoUnit<TimelineRange>(EditingViewSolution.OnEffectPropertiesChanged, new TimelineRange(_viewModel.TiltShiftEffectItem.StartTime, _viewModel.TiltShiftEffectItem.Duration))
                    );
            }

            e.Handled = true;
        }

        /// <summary>
        /// Releases capture and commits only for the element that took it, so a button-up delivered
        /// to another shape does not close the undo unit.
        /// </summary>
        void TiltShift_CommonMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isMouseCaptured && sender == capturedElement)
            {
                Mouse.Capture(null);
                isMouseCaptured = false;
                if (_viewModel.History != null)
                {
                    _viewModel.History.Commit();
                }
            }
        }

        /// <summary>
        /// Hovering only updates the resize cursor. While dragging, the pointer's offset from the
        /// center becomes new inner semi-axes that keep the current inner aspect ratio. The outer
        /// ellipse is scaled by the same factor, so its proportion to the inner one is kept.
        /// </summary>
        private void innerEllipse_MouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
            CheckTiltShiftEllipseCursor(sender, center);

            if (isMouseCaptured && sender == capturedElement)
            {
                FrameworkElement outterBorder = _view.FindName("TiltShiftEllipseCanvas") as FrameworkElement;

                Point pos = new Point(Mouse.GetPosition(outterBorder).X, Mouse.GetPosition(outterBorder).Y);
                double innerWidth = _viewModel.TiltShiftOvalInsideValueX * outterBorder.ActualWidth;
                double innerHeight = _viewModel.TiltShiftOvalInsideValueY * outterBorder.ActualHeight;
                double centerX = _viewModel.TiltShiftOvalCenterValueX * outterBorder.ActualWidth;
                double centerY = _viewModel.TiltShiftOvalCenterValueY * outterBorder.ActualHeight;
                // Example: inner axes of 200 by 100 and a pointer 60 pixels straight below the
                // center give realInnerX = sqrt(0 + 3600 × 4) = 120 and realInnerY = 60. The
                // ellipse through the pointer keeps the 2:1 ratio.
                double realInnerX = Math.Pow(Math.Pow(pos.X - centerX, 2) + (Math.Pow(pos.Y - centerY, 2) * Math.Pow(innerWidth / innerHeight, 2)), 0.5);
                double realInnerY = Math.Pow(Math.Pow((pos.X - centerX) * (innerHeight / innerWidth), 2) + Math.Pow(pos.Y - centerY, 2), 0.5);
                // Ratio of the new inner X value to the old one, computed before the inner value
                // is overwritten. With an old value of 0.2 and a new one of 0.3, both outer values
                // grow by 1.5.
                double sizeRatio = realInnerX / outterBorder.ActualWidth / _viewModel.TiltShiftOvalInsideValueX;

                //resize the inner ellipse
                _viewModel.TiltShiftOvalInsideValueX = realInnerX / outterBorder.ActualWidth;
                _viewModel.TiltShiftOvalInsideValueY = realInnerY / outterBorder.ActualHeight;

                //resize the outer ellipse at the same ratio
                _viewModel.TiltShiftOvalOutsideValueX *= sizeRatio;
                _viewModel.TiltShiftOvalOutsideValueY *= sizeRatio;
            }
        }

        /// <summary>
        /// Uses the same ellipse-through-the-pointer calculation with the inner ellipse's aspect
        /// ratio, but writes the outer values. Each is clamped so the outer ellipse is never
        /// smaller than the inner one on that axis.
        /// </summary>
        private void outterEllipse_MouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
            CheckTiltShiftEllipseCursor(sender, center);

            if (isMouseCaptured && sender == capturedElement)
            {
                FrameworkElement outterBorder = _view.FindName("TiltShiftEllipseCanvas") as FrameworkElement;

                Point pos = new Point(Mouse.GetPosition(outterBorder).X, Mouse.GetPosition(outterBorder).Y);
                double innerWidth = _viewModel.TiltShiftOvalInsideValueX * outterBorder.ActualWidth;
                double innerHeight = _viewModel.TiltShiftOvalInsideValueY * outterBorder.ActualHeight;
                double centerX = _viewModel.TiltShiftOvalCenterValueX * outterBorder.ActualWidth;
                double centerY = _viewModel.TiltShiftOvalCenterValueY * outterBorder.ActualHeight;
                double realOutterX = Math.Pow(Math.Pow(pos.X - centerX, 2) + (Math.Pow(pos.Y - centerY, 2) * Math.Pow(innerWidth / innerHeight, 2)), 0.5);
                double realOutterY = Math.Pow(Math.Pow((pos.X - centerX) * (innerHeight / innerWidth), 2) + Math.Pow(pos.Y - centerY, 2), 0.5);

                // Example: with an inner X of 0.2, a pointer giving 0.15 sets outer X to 0.2,
                // while a pointer giving 0.35 keeps 0.35.
                _viewModel.TiltShiftOvalOutsideValueX = realOutterX / outterBorder.ActualWidth < _viewModel.TiltShiftOvalInsideValueX ? _viewModel.TiltShiftOvalInsideValueX : realOutterX / outterBorder.ActualWidth;
                _viewModel.TiltShiftOvalOutsideValueY = realOutterY / outterBorder.ActualHeight < _viewModel.TiltShiftOvalInsideValueY ? _viewModel.TiltShiftOvalInsideValueY : realOutterY / outterBorder.ActualHeight;
            }
        }

        /// <summary>
        /// Drags the inner pair of lines. The pointer's vertical offset from LineCenter's middle,
        /// as a fraction of the line canvas height, becomes distance A, and B is scaled by the same
        /// factor so their ratio holds. Offsets smaller than half the center thumb are raised to
        /// that value, which keeps A above zero.
        /// </summary>
        private void lineInsideLine_MouseMove(object sender, MouseEventArgs e)
        {
            CheckTiltShiftLineCursor(sender);

            if (isMouseCaptured && sender == capturedElement)
            {
                FrameworkElement center = _view.FindName("LineCenter") as FrameworkElement;
                Point pos = Mouse.GetPosition(center);
                pos.X -= center.ActualWidth / 2;
                pos.Y -= center.ActualHeight / 2;
                FrameworkElement canvas = _view.FindName("TiltShiftLineCanvas") as FrameworkElement;
                if (Math.Abs(pos.Y) < center.ActualHeight / 2)
                {
                    pos.Y = center.ActualHeight / 2;
                }
                // Math.Abs lets the lines above and below the center share this handler. Example:
                // a canvas height of 400 and an offset of 80 give A = 0.2; with old A 0.1 and B
                // 0.3, B becomes 0.3 × 0.2 / 0.1 = 0.6.
                double distanceA = Math.Abs(pos.Y) / canvas.ActualHeight;
                double distanceB = _viewModel.TiltShiftDistanceB * distanceA / _viewModel.TiltShiftDistanceA;
                _viewModel.TiltShiftDistanceA = distanceA;
                _viewModel.TiltShiftDistanceB = distanceB;
            }
        }

        /// <summary>
        /// Drags the outer pair of lines. B comes from the pointer's vertical offset, the same way
        /// A does for the inner lines, but is raised to A when smaller so the outer lines never
        /// come inside the inner ones.
        /// </summary>
        private void lineOutsideLine_MouseMove(object sender, MouseEventArgs e)
        {
            CheckTiltShiftLineCursor(sender);

            if (isMouseCaptured && sender == capturedElement)
            {
                FrameworkElement center = _view.FindName("LineCenter") as FrameworkElement;
                Point pos = Mouse.GetPosition(center);
                pos.X -= center.ActualWidth / 2;
                pos.Y -= center.ActualHeight / 2;
                FrameworkElement canvas = _view.FindName("TiltShiftLineCanvas") as FrameworkElement;
                if (Math.Abs(pos.Y) < center.ActualHeight / 2)
                {
                    pos.Y = center.ActualHeight / 2;
                }
                double distanceB = Math.Abs(pos.Y) / canvas.ActualHeight;
                if (distanceB < _viewModel.TiltShiftDistanceA)
                {
                    distanceB = _viewModel.TiltShiftDistanceA;
                }
                // Example: A 0.2, outside X 0.5 and a new B of 0.4 give distanceC = 0.2 × 0.5 /
                // 0.4 = 0.25.
                double distanceC = _viewModel.TiltShiftDistanceA * _viewModel.TiltShiftOvalOutsideValueX / distanceB;// For Line Mode, distanceB is equal to Outside's Length
                _viewModel.TiltShiftDistanceB = distanceB;
                _viewModel.TiltShiftOvalInsideValueX = distanceC;// For Line Mode, Inside ValueX is equal to distanceC
            }
        }

        /// <summary>
        /// Rotation handles also start the common capture and undo unit, then record the pointer on
        /// TiltShiftCanvas as the first reference point for angle steps.
        /// </summary>
        private void tiltShiftLine_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TiltShift_CommonMouseLeftButtonDown(sender, e);

            FrameworkElement rotateAreaCanvas = _view.FindName("TiltShiftCanvas") as FrameworkElement;
            startPoint = Mouse.GetPosition(rotateAreaCanvas);

            e.Handled = true;
        }


        /// <summary>
        /// Sets a rotation cursor on every move. While this line holds the capture, it also rotates
        /// by the angle swept around the effect center since the previous move. The cursor angle is
        /// the effect angle plus 90 or 270 for an X line, depending on the pointer's side of the
        /// center, or plus 180 for the lower half of the Y line.
        /// </summary>
        private void tiltShiftLine_MouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement line = sender as FrameworkElement;
            double tempAngle = _viewModel.TiltShiftAngle;
            if (line.Name == "EllipseXLine")
            {
                FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
                Point pos = Mouse.GetPosition(center);
                pos.X -= center.ActualWidth / 2;
                pos.Y -= center.ActualHeight / 2;

                if (pos.X >= 0)
                {
                    tempAngle = tempAngle + 90;
                }
                else
                {
                    tempAngle = tempAngle + 270;
                }
            }
            else if (line.Name == "EllipseYLine")
            {
                FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
                Point pos = Mouse.GetPosition(center);
                pos.X -= center.ActualWidth / 2;
                pos.Y -= center.ActualHeight / 2;

                if (pos.Y >= 0)
                {
                    tempAngle = tempAngle + 180;
                }
            }
            else if (line.Name == "LineXLine")
            {
                FrameworkElement center = _view.FindName("LineCenter") as FrameworkElement;
                Point pos = Mouse.GetPosition(center);
                pos.X -= center.ActualWidth / 2;
                pos.Y -= center.ActualHeight / 2;

                if (pos.X >= 0)
                {
                    tempAngle = tempAngle + 90;
                }
                else
                {
                    tempAngle = tempAngle + 270;
                }
            }
            // Normalizes to 0..360 even for negative sums: -30 becomes 330 and 400 becomes 40.
            tempAngle = ((tempAngle % 360) + 360) % 360;
            ((FrameworkElement)sender).Cursor = GetRotateCursor(tempAngle);

            if (isMouseCaptured && sender == capturedElement)
            {
                FrameworkElement rotateAreaCanvas = _view.FindName("TiltShiftCanvas") as FrameworkElement;
                Point endPoint = Mouse.GetPosition(rotateAreaCanvas);
                // The center comes from the normalized view model values times the canvas size, so
                // it is in the same coordinates as startPoint and endPoint.
                Point centerPoint = new Point(_viewModel.TiltShiftOvalCenterValueX * rotateAreaCanvas.ActualWidth, _viewModel.TiltShiftOvalCenterValueY * rotateAreaCanvas.ActualHeight);

                double angle = CountAngle(centerPoint, startPoint, endPoint);

                _viewModel.TiltShiftAngle = (((_viewModel.TiltShiftAngle + angle) % 360) + 360) % 360;
                // Advancing startPoint makes each move apply only its own increment; otherwise the
                // whole swept angle would be added again on every event.
                startPoint = endPoint;
            }
        }

        /// <summary>
        /// Moves the effect center to the pointer, clamped into the canvas between the computed
        /// margins, and stores it as fractions of canvas width and height. The ellipse and line
        /// center thumbs share this handler.
        /// </summary>
        private void tiltShiftCenter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement rotateAreaCanvas = _view.FindName("TiltShiftCanvas") as FrameworkElement;
            Point pos = Mouse.GetPosition(rotateAreaCanvas);

            FrameworkElement previewCanvas = _view.FindName("TiltShiftCanvas") as FrameworkElement;

            double leftMargin = Math.Abs(rotateAreaCanvas.ActualWidth - previewCanvas.ActualWidth)/2;
            double topMargin = Math.Abs(rotateAreaCanvas.ActualHeight - previewCanvas.ActualHeight) / 2;

            if(pos.X < leftMargin)
            {
                pos.X = leftMargin;
            }
            if(pos.X > (rotateAreaCanvas.ActualWidth-leftMargin))
            {
                 pos.X = rotateAreaCanvas.ActualWidth-leftMargin;
            }
            if(pos.Y < topMargin)
            {
                pos.Y = topMargin;
            }
            if(pos.Y > (rotateAreaCanvas.ActualHeight - topMargin))
            {
                pos.Y = rotateAreaCanvas.ActualHeight - topMargin;
            }

            // Example: a pointer at (150, 100) on a 600 by 400 canvas stores 0.25 and 0.25.
            _viewModel.TiltShiftOvalCenterValueX = pos.X / rotateAreaCanvas.ActualWidth;
            _viewModel.TiltShiftOvalCenterValueY = pos.Y / rotateAreaCanvas.ActualHeight;
        }

        /// <summary>
        /// Opens one undo unit for a whole thumb drag, and TiltShiftUI_DragCompleted commits it.
        /// InitializeTiltShiftEvents gives every thumb with this DragStarted that DragCompleted as
        /// well.
        /// </summary>
        private void TiltShiftUI_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (_viewModel.History != null)
            {
                _viewModel.History.Start("UndoUnit_TiltShiftDragStarted",
                    new ActionUndoUnit<TimelineRange>(EditingViewSolution.OnEffectPropertiesChanged, new TimelineRange(_viewModel.TiltShiftEffectItem.StartTime, _viewModel.TiltShiftEffectItem.Duration))
                    );
            }
        }

        private void TiltShiftUI_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (_viewModel.History != null)
            {
                _viewModel.History.Commit();
            }
        }

        /// <summary>
        /// The left handle sets the inner X value from the pointer's distance left of
        /// EllipseCenter. Positive X is pinned to 0, and half the thumb width is added so the
        /// distance is measured from the thumb's middle. The outer X value is scaled by the same
        /// ratio.
        /// </summary>
        private void ellipseLeftCenter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
            Point pos = Mouse.GetPosition(center);
            if (pos.X > 0)
            {
                pos.X = 0;
            }
            FrameworkElement canvas = _view.FindName("TiltShiftCanvas") as FrameworkElement;
            // Example: a 20-wide thumb, a pointer at X -90 and a 500-wide canvas give (90 + 10) /
            // 500 = 0.2. From an old inner value of 0.1 the ratio is 2, so outer X doubles.
            double tempValueX = (Math.Abs(pos.X) + center.ActualWidth / 2) / canvas.ActualWidth;
            double ratio = tempValueX / _viewModel.TiltShiftOvalInsideValueX;// For inner and outter ellipse haven't done the opposite settings yet, calculate both change ratio
            double tempValueOutXDuetoInXRatio = _viewModel.TiltShiftOvalOutsideValueX * ratio;

            _viewModel.TiltShiftOvalInsideValueX = tempValueX;
            _viewModel.TiltShiftOvalOutsideValueX = tempValueOutXDuetoInXRatio;
        }

        /// <summary>
        /// Vertical twin of the left handle. The pointer's Y above the center, pinned to at most 0,
        /// plus half the thumb height, over the canvas height gives the inner Y value; outer Y is
        /// scaled by the same ratio.
        /// </summary>
        private void ellipseTopCenter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
            Point pos = Mouse.GetPosition(center);
            if (pos.Y > 0)
            {
                pos.Y = 0;
            }
            FrameworkElement canvas = _view.FindName("TiltShiftCanvas") as FrameworkElement;
            double tempValueY = (Math.Abs(pos.Y) + center.ActualHeight / 2) / canvas.ActualHeight;
            double ratio = tempValueY / _viewModel.TiltShiftOvalInsideValueY;
            double tempValueOutXDuetoInXRatio = _viewModel.TiltShiftOvalOutsideValueY * ratio;

            _viewModel.TiltShiftOvalInsideValueY = tempValueY;
            _viewModel.TiltShiftOvalOutsideValueY = tempValueOutXDuetoInXRatio;
        }

        /// <summary>
        /// The right handle raises X to at least the thumb width, then subtracts half the thumb
        /// width. Example: X 110 with a 20-wide thumb on a 500-wide canvas gives (110 - 10) / 500 =
        /// 0.2, and outer X is scaled by the same ratio.
        /// </summary>
        private void ellipseRightCenter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
            Point pos = Mouse.GetPosition(center);
            if (pos.X < center.ActualWidth)
            {
                pos.X = center.ActualWidth;
            }
            FrameworkElement canvas = _view.FindName("TiltShiftCanvas") as FrameworkElement;
            double tempValueX = (Math.Abs(pos.X) - center.ActualWidth / 2) / canvas.ActualWidth;
            double ratio = tempValueX / _viewModel.TiltShiftOvalInsideValueX;
            double tempValueOutXDuetoInXRatio = _viewModel.TiltShiftOvalOutsideValueX * ratio;

            _viewModel.TiltShiftOvalInsideValueX = tempValueX;
            _viewModel.TiltShiftOvalOutsideValueX = tempValueOutXDuetoInXRatio;
        }

        /// <summary>
        /// The lower handle raises Y to at least the thumb height before the offset is taken. The
        /// result over the canvas height becomes the inner Y value, and outer Y is scaled by the
        /// same ratio.
        /// </summary>
        private void ellipseDownCenter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
            Point pos = Mouse.GetPosition(center);
            if (pos.Y < center.ActualHeight)
            {
                pos.Y = center.ActualHeight;
            }
            FrameworkElement canvas = _view.FindName("TiltShiftCanvas") as FrameworkElement;
            double tempValueY = (Math.Abs(pos.Y) - center.ActualWidth / 2) / canvas.ActualHeight;
            double ratio = tempValueY / _viewModel.TiltShiftOvalInsideValueY;
            double tempValueOutXDuetoInXRatio = _viewModel.TiltShiftOvalOutsideValueY * ratio;

            _viewModel.TiltShiftOvalInsideValueY = tempValueY;
            _viewModel.TiltShiftOvalOutsideValueY = tempValueOutXDuetoInXRatio;
        }

        /// <summary>
        /// Picks a resize cursor from the pointer's direction from the ellipse center plus the
        /// effect angle. Atan only spans -90..90, so opposite directions give the same angle; each
        /// resize cursor covers both opposite sectors anyway. A pointer straight above or below,
        /// with X 0 and Y nonzero, gives an infinite ratio and ±90.
        /// </summary>
        private void CheckTiltShiftEllipseCursor(object sender, FrameworkElement center)
        {
            double tempAngle = _viewModel.TiltShiftAngle;
            var pos = Mouse.GetPosition(center);
            pos.X -= center.ActualWidth / 2;
            pos.Y -= center.ActualHeight / 2;
            double tempValue = pos.Y / pos.X;
            tempAngle = tempAngle + Math.Atan(tempValue) * 180 / Math.PI;
            tempAngle = ((tempAngle % 360) + 360) % 360; ;
            ((FrameworkElement)sender).Cursor = GetResizeCursor(tempAngle);
        }

        /// <summary>
        /// Line handles always get the cursor perpendicular to the effect angle: angle 0 gives 90,
        /// which selects the vertical resize cursor.
        /// </summary>
        private void CheckTiltShiftLineCursor(object sender)
        {
            double tempAngle = _viewModel.TiltShiftAngle + 90;
            tempAngle = ((tempAngle % 360) + 360) % 360; ;
            ((FrameworkElement)sender).Cursor = GetResizeCursor(tempAngle);
        }

        /// <summary>
        /// Initialize Tilt-Shift Settings
        /// </summary>
        private void InitializeTiltShiftEvents()
        {
            // Clamps the stored center into the allowed band before any handler is wired.
            CheckTiltShiftCenterPointValue();

            // Thumbs get DragStarted, DragDelta and DragCompleted, so undo units follow thumb
            // drags; thin shapes get mouse button and move handlers and manage capture themselves.
            // Any part not found by name is skipped. FinalizeTiltShiftEvents must list the same
            // pairs to remove them.
            Thumb ellipseCenter = _view.FindName("EllipseCenter") as Thumb;
            if (ellipseCenter != null)
            {
                ellipseCenter.DragStarted += new DragStartedEventHandler(TiltShiftUI_DragStarted);
                ellipseCenter.DragDelta += new DragDeltaEventHandler(tiltShiftCenter_DragDelta);
                ellipseCenter.DragCompleted += new DragCompletedEventHandler(TiltShiftUI_DragCompleted);
            }
            Thumb ellipseLeftCenter = _view.FindName("EllipseLeftCenter") as Thumb;
            if (ellipseLeftCenter != null)
            {
                ellipseLeftCenter.DragStarted += new DragStartedEventHandler(TiltShiftUI_DragStarted);
                ellipseLeftCenter.DragDelta += new DragDeltaEventHandler(ellipseLeftCenter_DragDelta);
                ellipseLeftCenter.DragCompleted += new DragCompletedEventHandler(TiltShiftUI_DragCompleted);
            }
            Thumb ellipseRightCenter = _view.FindName("EllipseRightCenter") as Thumb;
            if (ellipseRightCenter != null)
            {
                ellipseRightCenter.DragStarted += new DragStartedEventHandler(TiltShiftUI_DragStarted);
                ellipseRightCenter.DragDelta += new DragDeltaEventHandler(ellipseRightCenter_DragDelta);
                ellipseRightCenter.DragCompleted += new DragCompletedEventHandler(TiltShiftUI_DragCompleted);
            }
            Thumb ellipseTopCenter = _view.FindName("EllipseTopCenter") as Thumb;
            if (ellipseTopCenter != null)
            {
                ellipseTopCenter.DragStarted += new DragStartedEventHandler(TiltShiftUI_DragStarted);
                ellipseTopCenter.DragDelta += new DragDeltaEventHandler(ellipseTopCenter_DragDelta);
                ellipseTopCenter.DragCompleted += new DragCompletedEventHandler(TiltShiftUI_DragCompleted);
            }
            Thumb ellipseDownCenter = _view.FindName("EllipseDownCenter") as Thumb;
            if (ellipseDownCenter != null)
            {
                ellipseDownCenter.DragStarted += new DragStartedEventHandler(TiltShiftUI_DragStarted);
                ellipseDownCenter.DragDelta += new DragDeltaEventHandler(ellipseDownCenter_DragDelta);
                ellipseDownCenter.DragCompleted += new DragCompletedEventHandler(TiltShiftUI_DragCompleted);
            }

            FrameworkElement ellipseXLine = _view.FindName("EllipseXLine") as FrameworkElement;
            if (ellipseXLine != null)
            {
                ellipseXLine.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(tiltShiftLine_MouseLeftButtonDown);
                ellipseXLine.MouseMove += new MouseEventHandler(tiltShiftLine_MouseMove);
                ellipseXLine.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }
            FrameworkElement ellipseYLine = _view.FindName("EllipseYLine") as FrameworkElement;
            if (ellipseYLine != null)
            {
                ellipseYLine.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(tiltShiftLine_MouseLeftButtonDown);
                ellipseYLine.MouseMove += new MouseEventHandler(tiltShiftLine_MouseMove);
                ellipseYLine.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }

            FrameworkElement innerEllipse = _view.FindName("TiltShiftInnerEllipse") as FrameworkElement;
            if (innerEllipse != null)
            {
                innerEllipse.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonDown);
                innerEllipse.MouseMove += new MouseEventHandler(innerEllipse_MouseMove);
                innerEllipse.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }
            FrameworkElement outterEllipse = _view.FindName("TiltShiftOutterEllipse") as FrameworkElement;
            if (outterEllipse != null)
            {
                outterEllipse.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonDown);
                outterEllipse.MouseMove += new MouseEventHandler(outterEllipse_MouseMove);
                outterEllipse.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }

            Thumb lineCenter = _view.FindName("LineCenter") as Thumb;
            if (lineCenter != null)
            {
                lineCenter.DragStarted += new DragStartedEventHandler(TiltShiftUI_DragStarted);
                lineCenter.DragDelta += new DragDeltaEventHandler(tiltShiftCenter_DragDelta);
                lineCenter.DragCompleted += new DragCompletedEventHandler(TiltShiftUI_DragCompleted);
            }

            FrameworkElement lineXLine = _view.FindName("LineXLine") as FrameworkElement;
            if (lineXLine != null)
            {
                lineXLine.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(tiltShiftLine_MouseLeftButtonDown);
                lineXLine.MouseMove += new MouseEventHandler(tiltShiftLine_MouseMove);
                lineXLine.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }

            FrameworkElement lineInsideUpLine = _view.FindName("LineInsideUpLine") as FrameworkElement;
            if (lineInsideUpLine != null)
            {
                lineInsideUpLine.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonDown);
                lineInsideUpLine.MouseMove += new MouseEventHandler(lineInsideLine_MouseMove);
                lineInsideUpLine.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }
            FrameworkElement lineInsideDownLine = _view.FindName("LineInsideDownLine") as FrameworkElement;
            if (lineInsideDownLine != null)
            {
                lineInsideDownLine.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonDown);
                lineInsideDownLine.MouseMove += new MouseEventHandler(lineInsideLine_MouseMove);
                lineInsideDownLine.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }
            FrameworkElement lineOutsideUpLine = _view.FindName("LineOutsideUpLine") as FrameworkElement;
            if (lineOutsideUpLine != null)
            {
                lineOutsideUpLine.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonDown);
                lineOutsideUpLine.MouseMove += new MouseEventHandler(lineOutsideLine_MouseMove);
                lineOutsideUpLine.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }
            FrameworkElement lineOutsideDownLine = _view.FindName("LineOutsideDownLine") as FrameworkElement;
            if (lineOutsideDownLine != null)
            {
                lineOutsideDownLine.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonDown);
                lineOutsideDownLine.MouseMove += new MouseEventHandler(lineOutsideLine_MouseMove);
                lineOutsideDownLine.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }
        }

        /// <summary>
        /// Mirror of InitializeTiltShiftEvents, removing each handler by the same method so
        /// delegate equality finds it. An element listed in one method and not the other would keep
        /// or miss handlers.
        /// </summary>
        private void FinalizeTiltShiftEvents()
        {
            Thumb ellipseCenter = _view.FindName("EllipseCenter") as Thumb;
            if (ellipseCenter != null)
            {
                ellipseCenter.DragStarted -= new DragStartedEventHandler(TiltShiftUI_DragStarted);
                ellipseCenter.DragDelta -= new DragDeltaEventHandler(tiltShiftCenter_DragDelta);
                ellipseCenter.DragCompleted -= new DragCompletedEventHandler(TiltShiftUI_DragCompleted);
            }
            Thumb ellipseLeftCenter = _view.FindName("EllipseLeftCenter") as Thumb;
            if (ellipseLeftCenter != null)
            {
                ellipseLeftCenter.DragStarted -= new DragStartedEventHandler(TiltShiftUI_DragStarted);
                ellipseLeftCenter.DragDelta -= new DragDeltaEventHandler(ellipseLeftCenter_DragDelta);
                ellipseLeftCenter.DragCompleted -= new DragCompletedEventHandler(TiltShiftUI_DragCompleted);
            }
            Thumb ellipseRightCenter = _view.FindName("EllipseRightCenter") as Thumb;
            if (ellipseRightCenter != null)
            {
                ellipseRightCenter.DragStarted -= new DragStartedEventHandler(TiltShiftUI_DragStarted);
                ellipseRightCenter.DragDelta -= new DragDeltaEventHandler(ellipseRightCenter_DragDelta);
                ellipseRightCenter.DragCompleted -= new DragCompletedEventHandler(TiltShiftUI_DragCompleted);
            }
            Thumb ellipseTopCenter = _view.FindName("EllipseTopCenter") as Thumb;
            if (ellipseTopCenter != null)
            {
                ellipseTopCenter.DragStarted -= new DragStartedEventHandler(TiltShiftUI_DragStarted);
                ellipseTopCenter.DragDelta -= new DragDeltaEventHandler(ellipseTopCenter_DragDelta);
                ellipseTopCenter.DragCompleted -= new DragCompletedEventHandler(TiltShiftUI_DragCompleted);
            }
            Thumb ellipseDownCenter = _view.FindName("EllipseDownCenter") as Thumb;
            if (ellipseDownCenter != null)
            {
                ellipseDownCenter.DragStarted -= new DragStartedEventHandler(TiltShiftUI_DragStarted);
                ellipseDownCenter.DragDelta -= new DragDeltaEventHandler(ellipseDownCenter_DragDelta);
                ellipseDownCenter.DragCompleted -= new DragCompletedEventHandler(TiltShiftUI_DragCompleted);
            }

            FrameworkElement ellipseXLine = _view.FindName("EllipseXLine") as FrameworkElement;
            if (ellipseXLine != null)
            {
                ellipseXLine.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(tiltShiftLine_MouseLeftButtonDown);
                ellipseXLine.MouseMove -= new MouseEventHandler(tiltShiftLine_MouseMove);
                ellipseXLine.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }
            FrameworkElement ellipseYLine = _view.FindName("EllipseYLine") as FrameworkElement;
            if (ellipseYLine != null)
            {
                ellipseYLine.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(tiltShiftLine_MouseLeftButtonDown);
                ellipseYLine.MouseMove -= new MouseEventHandler(tiltShiftLine_MouseMove);
                ellipseYLine.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }

            FrameworkElement innerEllipse = _view.FindName("TiltShiftInnerEllipse") as FrameworkElement;
            if (innerEllipse != null)
            {
                innerEllipse.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonDown);
                innerEllipse.MouseMove -= new MouseEventHandler(innerEllipse_MouseMove);
                innerEllipse.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }
            FrameworkElement outterEllipse = _view.FindName("TiltShiftOutterEllipse") as FrameworkElement;
            if (outterEllipse != null)
            {
                outterEllipse.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonDown);
                outterEllipse.MouseMove -= new MouseEventHandler(outterEllipse_MouseMove);
                outterEllipse.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }

            Thumb lineCenter = _view.FindName("LineCenter") as Thumb;
            if (lineCenter != null)
            {
                lineCenter.DragStarted -= new DragStartedEventHandler(TiltShiftUI_DragStarted);
                lineCenter.DragDelta -= new DragDeltaEventHandler(tiltShiftCenter_DragDelta);
                lineCenter.DragCompleted -= new DragCompletedEventHandler(TiltShiftUI_DragCompleted);
            }

            FrameworkElement lineXLine = _view.FindName("LineXLine") as FrameworkElement;
            if (lineXLine != null)
            {
                lineXLine.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(tiltShiftLine_MouseLeftButtonDown);
                lineXLine.MouseMove -= new MouseEventHandler(tiltShiftLine_MouseMove);
                lineXLine.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }

            FrameworkElement lineInsideUpLine = _view.FindName("LineInsideUpLine") as FrameworkElement;
            if (lineInsideUpLine != null)
            {
                lineInsideUpLine.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonDown);
                lineInsideUpLine.MouseMove -= new MouseEventHandler(lineInsideLine_MouseMove);
                lineInsideUpLine.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }
            FrameworkElement lineInsideDownLine = _view.FindName("LineInsideDownLine") as FrameworkElement;
            if (lineInsideDownLine != null)
            {
                lineInsideDownLine.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonDown);
                lineInsideDownLine.MouseMove -= new MouseEventHandler(lineInsideLine_MouseMove);
                lineInsideDownLine.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }
            FrameworkElement lineOutsideUpLine = _view.FindName("LineOutsideUpLine") as FrameworkElement;
            if (lineOutsideUpLine != null)
            {
                lineOutsideUpLine.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonDown);
                lineOutsideUpLine.MouseMove -= new MouseEventHandler(lineOutsideLine_MouseMove);
                lineOutsideUpLine.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }
            FrameworkElement lineOutsideDownLine = _view.FindName("LineOutsideDownLine") as FrameworkElement;
            if (lineOutsideDownLine != null)
            {
                lineOutsideDownLine.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonDown);
                lineOutsideDownLine.MouseMove -= new MouseEventHandler(lineOutsideLine_MouseMove);
                lineOutsideDownLine.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(TiltShift_CommonMouseLeftButtonUp);
            }
        }

        /// <summary>
        /// Clears the flags that gate the tilt-shift move handlers, so moves stop editing until the
        /// next mouse-down. It does not touch mouse capture or the undo history.
        /// </summary>
        public void ResetTiltShiftStatus()
        {
            this.isMouseCaptured = false;
            this.capturedElement = null;
        }

        /// <summary>
        /// Check the Tilt-Shift Center Point
        /// the controls are resizeable and moveable. 
        /// The real view area after player been initialized is same size as full preview window and cannot be small at player size.
        /// Only can use Margin to resize it, so need to pre-check it.
        /// </summary>
        private void CheckTiltShiftCenterPointValue()
        {
            // Does nothing without a view or canvas. Otherwise it computes the allowed band as
            // fractions of the canvas size from the half-difference margins and pulls each center
            // coordinate back inside it.
            if (_view == null) return;
            FrameworkElement targetCanvas = _view.FindName("TiltShiftCanvas") as FrameworkElement;

            if (targetCanvas != null)
            {
                Point targetPoint = Mouse.GetPosition(targetCanvas);
                FrameworkElement previewCanvas = _view.FindName("TiltShiftCanvas") as FrameworkElement;

                if (previewCanvas != null)
                {
                    double leftMargin = Math.Abs(targetCanvas.ActualWidth - previewCanvas.ActualWidth) / 2;

                    double topMargin = Math.Abs(targetCanvas.ActualHeight - previewCanvas.ActualHeight) / 2;

                    double leftObserveValue = leftMargin;
                    double rightObserveValue = targetCanvas.ActualWidth - leftMargin;
                    double topObserveValue = topMargin;
                    double bottomObserveValue = targetCanvas.ActualHeight - topMargin;

                    // Example: a margin of 50 on a 500-wide canvas allows X from 0.1 to 0.9, so a
                    // stored 0.95 becomes 0.9.
                    double leftObserveRatio = leftObserveValue / targetCanvas.ActualWidth;
                    double rightObserveRatio = rightObserveValue / targetCanvas.ActualWidth;
                    double topObserveRatio = topObserveValue / targetCanvas.ActualHeight;
                    double bottomObserveRatio = bottomObserveValue / targetCanvas.ActualHeight;

                    if (_viewModel.TiltShiftOvalCenterValueX < leftObserveRatio)
                    {
                        _viewModel.TiltShiftOvalCenterValueX = leftObserveRatio;
                    }
                    if (_viewModel.TiltShiftOvalCenterValueX > rightObserveRatio)
                    {
                        _viewModel.TiltShiftOvalCenterValueX = rightObserveRatio;
                    }
                    if (_viewModel.TiltShiftOvalCenterValueY < topObserveRatio)
                    {
                        _viewModel.TiltShiftOvalCenterValueY = topObserveRatio;
                    }
                    if (_viewModel.TiltShiftOvalCenterValueY > bottomObserveRatio)
                    {
                        _viewModel.TiltShiftOvalCenterValueY = bottomObserveRatio;
                    }
                }
            }
        }

        /// <summary>
        /// Get Cursor by angle
        /// </summary>
        /// <param name="angle">get the cursor by the angle,accurate to 45 degree</param>
        /// <returns>cursor</returns>
        private Cursor GetRotateCursor(double angle)
        {
            // Adds 22.5 so each 45-degree sector is centered on its direction, plus 5 more
            // degrees, then picks the sector. Example: 20 becomes 47.5, sector 1; 340 becomes
            // 367.5 % 360 = 7.5, sector 0. Callers in this class pass 0..360, so the sector is
            // 0..7 and the Arrow default is not reached for them.
            double tempAngle = (angle + 22.5 + 5) % 360;
            int sector = Convert.ToInt32(Math.Floor(tempAngle / 45));
            Cursor resultCursor = Cursors.Arrow;
            switch (sector)
            {
                case 0:
                    resultCursor = CursorHelper.RotationTop;
                    break;
                case 1:
                    resultCursor = CursorHelper.RotationRightTop;
                    break;
                case 2:
                    resultCursor = CursorHelper.RotationRight;
                    break;
                case 3:
                    resultCursor = CursorHelper.RotationRightBottom;
                    break;
                case 4:
                    resultCursor = CursorHelper.RotationBottom;
                    break;
                case 5:
                    resultCursor = CursorHelper.RotationLeftBottom;
                    break;
                case 6:
                    resultCursor = CursorHelper.RotationLeft;
                    break;
                case 7:
                    resultCursor = CursorHelper.RotationLeftTop;
                    break;
            }
            return resultCursor;
        }

        /// <summary>
        /// Get Cursor by angle
        /// </summary>
        /// <param name="angle">get the cursor by the angle,accurate to 45 degree</param>
        /// <returns>cursor</returns>
        private Cursor GetResizeCursor(double angle)
        {
            // Uses the same sectoring as GetRotateCursor, but opposite sectors share a two-headed
            // cursor, so an angle and that angle plus 180 give the same result. Example: 10 and
            // 190 both give SizeWE.
            double tempAngle = (angle + 22.5 + 5) % 360;
            int sector = Convert.ToInt32(Math.Floor(tempAngle / 45));
            switch (sector)
            {
                case 0:
                case 4:
                    return CursorHelper.SizeWE;
                case 1:
                case 5:
                    return CursorHelper.SizeNWSE;
                case 2:
                case 6:
                    return CursorHelper.SizeNS;
                case 3:
                case 7:
                    return CursorHelper.SizeNESW;
            }
            return Cursors.Arrow;
        }

        /// <summary>
        /// Returns the signed angle in degrees from the end direction to the start direction around
        /// the center, wrapped into -180..180. Y is flipped so screen-up is positive. Example:
        /// center (0,0), start (10,0) at 0 degrees and end (0,-10) above the center at 90 degrees
        /// give -90. The wrap keeps a small move across the ±180 seam small.
        /// </summary>
        private double CountAngle(Point centerPoint, Point ptStart, Point ptEnd)
        {
            double angleOfCenter = Math.Atan2(centerPoint.Y - ptEnd.Y, ptEnd.X - centerPoint.X);
            double angleOfRotated = (Math.Atan2(centerPoint.Y - ptStart.Y, ptStart.X - centerPoint.X) - angleOfCenter) * 180 / Math.PI;
            if (angleOfRotated > 180)
            {
                angleOfRotated -= 360;
            }
            if (angleOfRotated < -180)
            {
                angleOfRotated += 360;
            }

            return angleOfRotated;
        }

        #endregion

        #region IDragDropHandler

        /// <summary>
        /// Clears the highlight, gives the drag source back its own adorner setting, and forgets
        /// the source; the same steps as OnDragLeave.
        /// </summary>
        public void OnCancelDragLeave(DragEventArgs e)
        {
            UpdateHighlightPlaceholder(null);
            if (dragSource != null)
            {
                dragSource.IsDragAdornerEnable = oriDragAdornerEnabled;
                dragSource = null;
            }
        }

        /// <summary>
        /// Pauses running playback, then records whether the data can replace a placeholder. For
        /// asset drags it keeps the source and its current adorner flag so the flag can be restored
        /// later. Preview items are refreshed and the selection cleared only for valid data.
        /// </summary>
        public void OnDragEnter(object sender, System.Windows.DragEventArgs e)
        {
            if (this._viewModel.PlaybackState == PlaybackState.Running)
                this._viewModel.Pause();

            if (!ValidateDragSource(e.Data))
            {
                _isValidDropObjects = false;
                return;
            }
            else
            {
                _isValidDropObjects = true;

                if (e.Data.GetDataPresent(typeof(DragAssets)))
                {
                    DragAssets assets = e.Data.GetData(typeof(DragAssets)) as DragAssets;
                    dragSource = assets.DragSource;
                    this.oriDragAdornerEnabled = dragSource.IsDragAdornerEnable;
                }
            }
            this._viewModel.UpdatePreviewItems();
            this._viewModel.ClearSelectedItem();
        }

        public void OnDragLeave(object sender, System.Windows.DragEventArgs e)
        {
            UpdateHighlightPlaceholder(null);
            if (dragSource != null)
            {
                dragSource.IsDragAdornerEnable = oriDragAdornerEnabled;
                dragSource = null;
            }
        }

        /// <summary>
        /// Recomputes the target on every move: it clears the previous highlight, finds the topmost
        /// placeholder under the pointer and revalidates the data. Invalid data shows the Link
        /// effect. A found placeholder shows Copy and is highlighted, inside its composite parent's
        /// view when one contains it. With no placeholder, the effects are left unchanged.
        /// </summary>
        public void OnDragOver(object sender, System.Windows.DragEventArgs e)
        {
            UpdateHighlightPlaceholder(null);

            ItemPreviewViewModel newValue = GetTopMostPlaceholder();

            _isValidDropObjects = this.ValidateDragSource(e.Data);
            if (!_isValidDropObjects)
            {
                e.Effects = DragDropEffects.Link;
                e.Handled = true;
                return;
            }

            if (newValue != null)
            {
                ItemPreviewViewModel parentValue = null;
                if (_viewModel.PreviewItems != null)
                {
                    // The parent is the first preview item whose composite model's nested items
                    // contain the placeholder's model.
                    foreach (ItemPreviewViewModel previewItem in _viewModel.PreviewItems)
                    {
                        CompositeItem parentItem = previewItem.Model as CompositeItem;
                        if (parentItem != null && parentItem.NestedItems.Contains(newValue.Model))
                        {
                            parentValue = previewItem;
                            break;
                        }
                    }
                }

                UpdateHighlightPlaceholder(newValue, parentValue);

                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Replaces the highlighted placeholder with the dropped content, then clears the
        /// highlight. It relies on _isValidDropObjects and _highlightPlaceholder from the last
        /// DragOver; with no highlight only the cleanup runs. Asset drops and timeline-item moves
        /// take separate branches but follow the same duration, dialog and undo rules.
        /// </summary>
        public void OnDrop(object sender, System.Windows.DragEventArgs e)
        {
            if (!_isValidDropObjects)
            {
                return;
            }

            if (_highlightPlaceholder != null)
            {
                // The placeholder lives either inside a composite item or directly on a track. The
                // composite is tried first when both are set.
                CompositeItem composite = _highlightPlaceholder.ModelCompositeItem;
                Track validTrack = _highlightPlaceholder.Model.FindParent<Track>();
                if (e.Data.GetDataPresent(typeof(DragAssets)))
                {
                    DragAssets assets = e.Data.GetData(typeof(DragAssets)) as DragAssets;
                    // Only single-asset drops are handled. The asset is turned into a timeline
                    // item so its duration and type can be checked.
                    if (assets.Assets.Count == 1)
                    {
                        List<VisualItem> items = TimelineHelper.GetVisualItemFromDataObject(e.Data);
                        if (composite != null || validTrack != null)
                        {
                            VisualItem item = items[0];
                            IMediaAsset asset = item.AssetID.MediaAsset;

                            if (asset.Type == AssetType.Movie ||
                                asset.Type == AssetType.Image ||
                                asset.Type == AssetType.Background)
                            {
                                // checkingDuration is the placeholder's length, and
                                // compositiveChecking adds its offsets. Both are divided by the
                                // zoom ratio when zoomed: 300 at ratio 1.5 becomes 200.
                                long checkingDuration = _highlightPlaceholder.Model.Duration;

                                //composite checking
                                long compositiveChecking = _highlightPlaceholder.Model.Duration + _highlightPlaceholder.Model.LeftOffset + _highlightPlaceholder.Model.RightOffset;
                                double zoomRatio = _highlightPlaceholder.Model.ZoomRatio;
                                if (_highlightPlaceholder.Model.IsZoomed)
                                {
                                    checkingDuration = (long)(checkingDuration / zoomRatio);
                                    compositiveChecking = (long)(compositiveChecking / zoomRatio);
                                }

                                long holderTrim = 0;
                                // For a plain placeholder, an item whose duration falls between
                                // the two values shortens the placeholder to that duration.
                                // Example: a duration of 300 with offsets of -50 and -50 gives
                                // 200, and a 250-frame item gives holderTrim = 250 - 300 = -50 and
                                // a required duration of 250.
                                if (_highlightPlaceholder.Model is PlaceholderItem && _highlightPlaceholder.Model.GroupType == ItemGroupType.None && checkingDuration > compositiveChecking && 
                                    item.Duration > compositiveChecking && item.Duration < checkingDuration)
                                {
                                    holderTrim = item.Duration - checkingDuration;
                                    checkingDuration = item.Duration;
                                }

                                // An image shorter than the required duration only shows a
                                // warning, and nothing is replaced. Other drops are applied only
                                // in easy mode or when the manual-arrange license limit is above
                                // zero; otherwise nothing happens.
                                if (asset.Type == AssetType.Image && item.Duration < checkingDuration)
                                {
                                    Style dlgStyle = (sender as FrameworkElement).FindResource("ShorterWarningDialogStyle") as Style;
                                    MessageBox.Show(
                                        new Control { Style = dlgStyle },
                                        SelleVan.NVResources.Strings.EditingUIDialogSelleVan,
                                        MessageBoxButtons.Close,
                                        System.Windows.MessageBoxImage.Exclamation);
                                }
                                else if (EditingViewSolution.EditViewModel.IsEasyModeView ||
                                    LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.ManualArrange) > 0)
                                {
                                    // Everything from here to the commit, including the trim,
                                    // forms one undoable step.
                                    EditingViewSolution.Current.History.Start("Replace Placeholder",
                                                new Action(EditingViewSolution.OnTimelineChanged));
                                    if (holderTrim != 0)
                                    {
                                        _highlightPlaceholder.Model.Trim(false, holderTrim, false);
                                    }

                                    if (composite != null)
                                    {
                                        bool isCheckPass = true;
                                        // Left-grouped or scene-content composites require the
                                        // item to accept scale-and-fit. When it does not, the
                                        // composite is left as it is, but the history unit still
                                        // commits.
                                        if (composite.GroupType == ItemGroupType.Left || composite.IsSceneContent)
                                        {
                                            isCheckPass = PipWizardHelper.CanSetToScaleAndFit(item);
                                            if (isCheckPass)
                                            {
                                                PipWizardHelper.SetToScaleAndFit(item);
                                            }
                                        }
                                        if (isCheckPass)
                                        {
                                            composite.ReplaceItem(_highlightPlaceholder.Model, item, false);
                                        }
                                    }
                                    else if (validTrack != null)
                                    {
                                        bool isCheckPass = true;
                                        if (_highlightPlaceholder.Model.GroupType == ItemGroupType.Left)
                                        {
                                            isCheckPass = PipWizardHelper.CanSetToScaleAndFit(item);
                                            if (isCheckPass)
                                            {
                                                PipWizardHelper.SetToScaleAndFit(item);
                                            }
                                        }

                                        if (isCheckPass)
                                        {
                                            var holderItem = _highlightPlaceholder.Model as PlaceholderItem;
                                            // Placeholders with an original aspect ratio above
                                            // zero get the linked-audio handling; others are
                                            // replaced plainly.
                                            double oriAr = holderItem != null ? holderItem.OriginalAR : 0;
                                            bool bIgnorLinkedAudio = false;
                                            if (holderItem != null && oriAr > 0)
                                            {
                                                // A zoomed placeholder asks whether linked audio may
                                                // be dropped, unless the configuration option
                                                // already allows it. Any answer other than OK
                                                // cancels the whole drop.
                                                if (holderItem.ZoomRatio != 1)
                                                {
                                                    if (EditingSolution.Configuration.ConfirmDialog.LinkedAudioDeleteWarningInAdvancedMode)
                                                    {
                                                        bIgnorLinkedAudio = true;
                                                    }
                                                    else
                                                    {
                                                        System.Windows.MessageBoxResult dlgResult = ItemEventHelper.ShowLinkedAudioDeleteWarningDlg();
                                                        if (dlgResult == MessageBoxResult.OK)
                                                        {
                                                            bIgnorLinkedAudio = true;
                                                        }
                                                        else
                                                        {
                                                            // Cancel path: the open unit is committed, then
                                                            // undone without a redo entry when a trim was made
                                                            // and no outer unit is still started. The return
                                                            // skips the cleanup at the end of the method, so
                                                            // that cleanup is repeated here.
                                                            EditingViewSolution.Current.History.Commit();
                                                            // The placeholder's trim is taken back with the cancelled drop.
                                                            if (holderTrim != 0 && !EditingViewSolution.Current.History.IsStarted)
                                                            {
                                                                EditingViewSolution.Current.History.UndoWithoutRedo();
                                                            }
                                                            UpdateHighlightPlaceholder(null);
                                                            if (dragSource != null)
                                                            {
                                                                dragSource.IsDragAdornerEnable = oriDragAdornerEnabled;
                                                                dragSource = null;
                                                            }
                                                            return;
                                                        }
                                                    }
                                                }

                                                validTrack.Replace(_highlightPlaceholder.Model, item, false, false);

                                                //Add the Ar support for image and movie item
                                                var audioTrack = ((VideoTrack)validTrack).AudioTrack;
                                                try
                                                {
                                                    // When linked audio is kept, the audio track is
                                                    // visible and the item is video, an audio item built
                                                    // from the same asset and offsets overwrites the
                                                    // audio track at the placeholder's start. This
                                                    // happens only if the asset has an audio stream. The
                                                    // audio item is then linked to the selected
                                                    // placeholder view model with the same start and
                                                    // duration.
                                                    if (!bIgnorLinkedAudio &&  audioTrack != null &&
                                                        audioTrack.IsVisible &&
                                                        (item is VideoItem))
                                                    {
                                                        AudioItem audioItem = new AudioItem(
                                                            item.AssetID, item.StartTime,
                                                            EditingViewSolution.Current.Setting.FrameRate.DoubleValue,
                                                            item.LeftOffset, item.RightOffset);
                                                        List<VisualItem> items1 = new List<VisualItem>();
                                                        if (((AudioItem)((IMovieItem)audioItem).GetVirtualItem).AudioStreamDuration > 0)
                                                        {
                                                            items1.Add(audioItem);

                                                            audioTrack.Insert(items1, holderItem.StartTime,
                                                                TrackOperateMode.Overwrite);
                                                        }

                                                        TimelineViewModel activeTimeline = EditingViewSolution
                                                            .EditViewModel.CurrentTimeline;

                                                        SourceItemViewModel siModel = null;
                                                        foreach (VisualItemViewModel itemModel in activeTimeline
                                                            .SelectItems)
                                                        {
                                                            if (itemModel.DataModel is PlaceholderItem)
                                                            {
                                                                PlaceholderItem ph = itemModel.DataModel as
                                                                    PlaceholderItem;
                                                                if (ph.OriginalAR > 0
                                                                    && ph.StartTime == holderItem.StartTime
                                                                    && holderItem.Duration == ph.Duration)
                                                                {
                                                                    siModel = itemModel as SourceItemViewModel;
                                                                    break;
                                                                }
                                                            }
                                                        }

                                                        if (siModel != null)
                                                        {
                                                            siModel.LinkedSourceItem(audioItem);
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // Errors in the audio step are only logged, so the
                                                    // video replacement and the commit still stand.
                                                    NVTrace.ErrorOutput(ex.ToString());
                                                }
                                            }
                                            else
                                            {
                                                validTrack.Replace(_highlightPlaceholder.Model, item, false, false);
                                            }
                                        }
                                    }
                                    // Commits whichever replacement ran, or the trim alone when
                                    // scale-and-fit refused the item.
                                    EditingViewSolution.Current.History.Commit();
                                }
                            }
                        }
                    }
                }
                else if (e.Data.GetDataPresent(typeof(MoveItem)))
                {
                    // Moves or copies an existing timeline item onto the placeholder. Inside a
                    // composite, the required duration is first multiplied by the composite's zoom
                    // ratio: 200 at ratio 1.5 becomes 300.
                    MoveItem moveItemData = e.Data.GetData(typeof(MoveItem)) as MoveItem;

                    long checkingDuration = _highlightPlaceholder.Model.Duration;
                    if (_highlightPlaceholder.ModelCompositeItem != null)
                    {
                        checkingDuration = (long)(checkingDuration * ((IStretchableItem)_highlightPlaceholder.ModelCompositeItem).ZoomRatio);
                    }

                    // Null here, when no single eligible item was dragged, skips the drop.
                    VisualItemViewModel item = GetValidHolderReplaceItem(moveItemData);
                    if (item != null)
                    {
                        long holderTrim = 0;
                        // Same trim rule as the asset branch, but here the zoom division applies
                        // only to plain placeholders and comes after the composite scaling above.
                        if (_highlightPlaceholder.Model is PlaceholderItem && _highlightPlaceholder.Model.GroupType == ItemGroupType.None)
                        {
                            long compositiveChecking = _highlightPlaceholder.Model.Duration + _highlightPlaceholder.Model.LeftOffset + _highlightPlaceholder.Model.RightOffset;
                            double zoomRatio = _highlightPlaceholder.Model.ZoomRatio;
                            if (_highlightPlaceholder.Model.IsZoomed)
                            {
                                checkingDuration = (long)(checkingDuration / zoomRatio);
                                compositiveChecking = (long)(compositiveChecking / zoomRatio);
                            }

                            if (checkingDuration > compositiveChecking && item.Duration > compositiveChecking && item.Duration < checkingDuration)
                            {
                                holderTrim = item.Duration - checkingDuration;
                                checkingDuration = item.Duration;
                            }
                        }

                        // Scene-content composites and Left-grouped track placeholders refuse
                        // moved items outright, without a dialog.
                        if (item.ItemType == ItemType.ImageItem && item.Duration < checkingDuration)
                        {
                            Style dlgStyle = (sender as FrameworkElement).FindResource("ShorterWarningDialogStyle") as Style;
                            MessageBox.Show(
                                new Control { Style = dlgStyle },
                                SelleVan.NVResources.Strings.EditingUIDialogSelleVan,
                                MessageBoxButtons.Close,
                                System.Windows.MessageBoxImage.Exclamation);
                        }
                        else if (!((composite != null && composite.IsSceneContent) ||
                            (validTrack != null && _highlightPlaceholder.Model.GroupType == ItemGroupType.Left)))
                        {
                            if (EditingViewSolution.EditViewModel.IsEasyModeView ||
                                LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.ManualArrange) > 0)
                            {
                                EditingViewSolution.Current.History.Start("Replace Placeholder",
                                            new Action(EditingViewSolution.OnTimelineChanged));
                                if (holderTrim != 0)
                                {
                                    _highlightPlaceholder.Model.Trim(false, holderTrim, false);
                                }

                                VisualItem droppedItem = null;
                                bool srcItemDuplicated = false;
                                // Holding either Ctrl key drops a clone and leaves the source
                                // where it was. Otherwise the source's own model is moved, and the
                                // source is removed from the timeline.
                                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                                {
                                    droppedItem = item.DataModel.Clone() as VisualItem;
                                    srcItemDuplicated = true;
                                }
                                else
                                {
                                    droppedItem = item.DataModel;
                                }

                                var holderItem = _highlightPlaceholder.Model as PlaceholderItem;
                                double oriAr = holderItem != null ? holderItem.OriginalAR : 0;
                                bool bIgnorLinkedAudio = false;
                                bool isReplaced = false;
                                if (holderItem != null && oriAr > 0)
                                {
                                    // Only movie and image items on an aspect-ratio placeholder
                                    // take this path. Other types fall through to the plain
                                    // replacement below with isReplaced still false.
                                    if (droppedItem.AssetType == AssetType.Movie ||
                                        droppedItem.AssetType == AssetType.Image)
                                    {
                                        if (holderItem.ZoomRatio != 1)
                                        {
                                            if (EditingSolution.Configuration.ConfirmDialog.LinkedAudioDeleteWarningInAdvancedMode)
                                            {
                                                bIgnorLinkedAudio = true;
                                            }
                                            else
                                            {
                                                System.Windows.MessageBoxResult dlgResult = ItemEventHelper.ShowLinkedAudioDeleteWarningDlg();
                                                if (dlgResult == MessageBoxResult.OK)
                                                {
                                                    bIgnorLinkedAudio = true;
                                                }
                                                else
                                                {
                                                    EditingViewSolution.Current.History.Commit();
                                                    // The placeholder's trim is taken back with the cancelled drop.
                                                    if (holderTrim != 0 && !EditingViewSolution.Current.History.IsStarted)
                                                    {
                                                        EditingViewSolution.Current.History.UndoWithoutRedo();
                                                    }
                                                    UpdateHighlightPlaceholder(null);
                                                    if (dragSource != null)
                                                    {
                                                        dragSource.IsDragAdornerEnable = oriDragAdornerEnabled;
                                                        dragSource = null;
                                                    }
                                                    return;
                                                }
                                            }
                                        }

                                        // The source, with any linked partner, is removed before
                                        // the replace call.
                                        if (!srcItemDuplicated)
                                        {
                                            RemoveSourceItSelf(item);
                                        }

                                        validTrack.Replace(_highlightPlaceholder.Model, droppedItem, false, false);

                                        //Add the Ar support for image and movie item
                                        var audioTrack = ((VideoTrack)validTrack).AudioTrack;
                                        try
                                        {
                                            // Same linked-audio step as the asset branch, using
                                            // the dropped item's asset and offsets, and linked to
                                            // the matching selected placeholder view model.
                                            if (!bIgnorLinkedAudio && audioTrack != null &&
                                                audioTrack.IsVisible &&
                                                (droppedItem is VideoItem))
                                            {
                                                AudioItem audioItem = new AudioItem(
                                                    droppedItem.AssetID, droppedItem.StartTime,
                                                    EditingViewSolution.Current.Setting.FrameRate.DoubleValue,
                                                    droppedItem.LeftOffset, droppedItem.RightOffset);
                                                List<VisualItem> items = new List<VisualItem>();
                                                items.Add(audioItem);
                                                audioTrack.Insert(items, holderItem.StartTime,
                                                    TrackOperateMode.Overwrite);

                                                TimelineViewModel activeTimeline = EditingViewSolution.EditViewModel
                                                    .CurrentTimeline;

                                                SourceItemViewModel siModel = null;
                                                foreach (VisualItemViewModel itemModel in activeTimeline.SelectItems)
                                                {
                                                    if (itemModel.DataModel is PlaceholderItem)
                                                    {
                                                        PlaceholderItem ph = itemModel.DataModel as PlaceholderItem;
                                                        if (ph.OriginalAR > 0 && ph.StartTime == holderItem.StartTime
                                                            && holderItem.Duration == ph.Duration)
                                                        {
                                                            siModel = itemModel as SourceItemViewModel;
                                                            break;
                                                        }
                                                    }
                                                }

                                                if (siModel != null)
                                                {
                                                    siModel.LinkedSourceItem(audioItem);
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            NVTrace.ErrorOutput(ex.ToString());
                                        }

                                        // Marks the replacement as done so the plain path below is
                                        // skipped.
                                        isReplaced = true;
                                    }
                                }

                                if (!isReplaced)
                                {
                                    if (!srcItemDuplicated)
                                    {
                                        // Passing droppedItem tells RemoveSourceItSelf which model
                                        // to unlink from its partner.
                                        RemoveSourceItSelf(item, droppedItem);
                                    }

                                    if (composite != null)
                                    {
                                        composite.ReplaceItem(_highlightPlaceholder.Model, droppedItem, false);
                                    }
                                    else if (validTrack != null)
                                    {
                                        validTrack.Replace(_highlightPlaceholder.Model, droppedItem, false, false);
                                    }
                                }
                                EditingViewSolution.Current.History.Commit();
                            }
                        }
                    }
                }
            }
            // Shared cleanup for every path that reaches the end: the highlight is removed and the
            // drag source's adorner flag is restored.
            UpdateHighlightPlaceholder(null);
            if (dragSource != null)
            {
                dragSource.IsDragAdornerEnable = oriDragAdornerEnabled;
                dragSource = null;
            }
        }

        /// <summary>
        /// Removes a timeline item view model. When it has a linked partner view model, it first
        /// unlinks the given model, the item's own by default, and removes the partner too. The
        /// item must be a SourceItemViewModel and the model a SourceItem, since both are cast
        /// without checks.
        /// </summary>
        private void RemoveSourceItSelf(VisualItemViewModel validItem, VisualItem sItem = null)
        {
            if (sItem == null)
            {
                sItem = validItem.DataModel;
            }
            SourceItemViewModel siModel = ((SourceItemViewModel)validItem).LinkedItem;
            if (siModel != null)
            {
                ((SourceItem)sItem).RemoveLinkedItem();
                siModel.RemoveItSelf();
            }
            validItem.RemoveItSelf();
        }

        /// <summary>
        /// Accepts one or two selected items and returns the only image, video, audio or composite
        /// item among them. Example: a video plus an item of another type returns the video, while
        /// a video plus an audio item gives two matches and returns null.
        /// </summary>
        private VisualItemViewModel GetValidHolderReplaceItem(MoveItem moveItem)
        {
            if (moveItem != null && moveItem.SelectItems.Count > 0 && moveItem.SelectItems.Count <= 2)
            {
                List<VisualItemViewModel> validItems = new List<VisualItemViewModel>();
                foreach (VisualItemViewModel item in moveItem.SelectItems)
                {
                    if (item.ItemType == ItemType.ImageItem
                        || item.ItemType == ItemType.VideoItem
                        || item.ItemType == ItemType.AudioItem
                        || item.ItemType == ItemType.CompositeItem)
                    {
                        validItems.Add(item);
                    }
                }

                if (validItems.Count == 1)
                {
                    return validItems[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Clears the current highlight, then shows one for newValue; passing null only clears. The
        /// drag source's adorner flag is restored first and turned off again only when a new
        /// highlight is added.
        /// </summary>
        private void UpdateHighlightPlaceholder(ItemPreviewViewModel newValue, ItemPreviewViewModel parentValue = null)
        {
            if (dragSource != null)
            {
                dragSource.IsDragAdornerEnable = oriDragAdornerEnabled;
            }
            
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(_playbackGrid);
            if (layer != null && _highlightedAdorner != null)
            {
                layer.Remove(_highlightedAdorner);
                _highlightedAdorner = null;
            }

            // A nested highlight was added to the parent's inner view layer and is not tracked, so
            // every adorner there except the one named HitTestDummyAdorner is removed.
            if (_highlightPlaceholderParent != null)
            {
                layer = AdornerLayer.GetAdornerLayer(_highlightPlaceholderParent.EventHelper._innerView);
                if (layer != null)
                {
                    Adorner[] adorners = layer.GetAdorners(_highlightPlaceholderParent.EventHelper._innerView);
                    if (adorners != null)
                    {
                        foreach (Adorner item in adorners)
                        {
                            if (item.Name != "HitTestDummyAdorner")
                            {
                                layer.Remove(item);
                            }
                        }
                    }
                }
            }
            
            _highlightPlaceholder = newValue;
            _highlightPlaceholderParent = parentValue;

            // Top-level placeholders are highlighted on the playback grid, and only for valid drag
            // data. Nested placeholders are highlighted on the parent's inner view.
            if (parentValue == null)
            {
                if (layer != null && _highlightPlaceholder != null && _isValidDropObjects)
                {
                    _highlightedAdorner = new HighlightedPlaceholderAdorner(_playbackGrid, _highlightPlaceholder);
                    _highlightedAdorner.IsHitTestVisible = false;
                    layer.Add(_highlightedAdorner);

                    if (this.dragSource != null)
                    {
                        this.dragSource.IsDragAdornerEnable = false;
                    }
                }
            }
            else
            {
                layer = AdornerLayer.GetAdornerLayer(parentValue.EventHelper._innerView);
                var adorner = new HighlightedPlaceholderAdorner(parentValue.EventHelper._innerView, _highlightPlaceholder);
                adorner.IsHitTestVisible = false;
                layer.Add(adorner);
                if (this.dragSource != null)
                {
                    this.dragSource.IsDragAdornerEnable = false;
                }
            }
        }

        /// <summary>
        /// Finds the editable placeholder under the pointer at the current frame. If any preview
        /// item is a composite, the first one is the container: the pointer is measured in its
        /// inner view and placeholders use the nested hit test. Otherwise placeholders are
        /// hit-tested in playback grid coordinates. Among hits the lowest Index wins, as in click
        /// selection.
        /// </summary>
        private ItemPreviewViewModel GetTopMostPlaceholder()
        {
            ItemPreviewViewModel titleItem = null;
            foreach (ItemPreviewViewModel item in _viewModel.PreviewItems)
            {
                if (item.Model is CompositeItem)
                {
                    titleItem = item;
                    break;
                }
            }

            Point mousePos = MouseUtilities.GetMousePosition(_playbackGrid);
            if (titleItem != null && titleItem.EventHelper != null)
            {
                mousePos = MouseUtilities.GetMousePosition(titleItem.EventHelper._innerView);
            }
            ItemPreviewViewModel result = null;
            foreach (var item in _viewModel.PreviewItems)
            {
                long position = _viewModel.CurrentPlayPosition;
                if (item.IsPlaceholder && position >= item.StartTime && position < item.EndTime && item.Editable)
                {
                    bool isHitTest = false;
                    if (titleItem == null && item.EventHelper != null)//don't editable when Title mode playing
                    {
                        isHitTest = item.EventHelper.HitTest(mousePos);
                    }
                    else if (titleItem != null && titleItem.EventHelper != null && item.EventHelper != null)
                    {
                        isHitTest = item.EventHelper.NestPipHitTest(mousePos, titleItem.EventHelper._innerView);
                    }

                    if (item.EventHelper != null && isHitTest)
                    {
                        if (result == null)
                        {
                            result = item;
                        }
                        else if (item.Index < result.Index)
                        {
                            result = item;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Asset drags are valid only for exactly one asset whose type flags include Movie, Image
        /// or Background. Timeline moves need a single eligible item and are refused only when the
        /// placeholder under the pointer is that item or its composite, so an item cannot be
        /// dropped onto itself. With no placeholder under the pointer, a move counts as valid.
        /// </summary>
        private bool ValidateDragSource(IDataObject data)
        {
            if (data.GetDataPresent(typeof(DragAssets)))
            {
                DragAssets assets = data.GetData(typeof(DragAssets)) as DragAssets;
                if (assets.Assets.Count == 1 &&
                    ((assets.Assets[0].Type & (AssetType.Movie | AssetType.Image | AssetType.Background))
                    != AssetType.None))
                {
                    return true;
                }
            }
            else if (data.GetDataPresent(typeof(MoveItem)))
            {
                MoveItem dragItem = data.GetData(typeof(MoveItem)) as MoveItem;
                if (dragItem != null && dragItem.SelectItems.Count > 0)
                {
                    VisualItemViewModel item = GetValidHolderReplaceItem(dragItem);
                    if (item != null)
                    {
                        ItemPreviewViewModel entity = this.GetTopMostPlaceholder();
                        if (entity == null)
                        {
                            return true;
                        }
                        else
                        {
                            if (entity.Model == item.DataModel ||
                                entity.ModelCompositeItem == item.DataModel)
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
