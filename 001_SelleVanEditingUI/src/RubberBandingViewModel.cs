/*
 * Shows an effect's keyframes as a chain of connected line segments and lets the user add, select
 * and drag keyframes by clicking on the host element. The segments are rebuilt from the enabled
 * keyframes whenever the keyframe set or the item's Duration changes. The loaded command hooks
 * preview mouse handlers on the host element and the unloaded command removes them, so the two
 * must receive the same element. A press starts a move through `_keyFrameDragHelper`, mouse moves
 * feed it positions, and release ends the move, with `_isNeedMouseUp` carrying state from press to
 * release.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Assets.Interface;

namespace SelleVan.EditingUI
{
    public class RubberBandingViewModel : SubEffectItemViewModel
    {
        #region Overrides

        /// <summary>
        /// `UpdateLines` casts every entry of KeyFrames to `RubberBandingPropertyViewModel`, so
        /// this factory must keep returning that type or the casts there yield null.
        /// </summary>
        protected override SelleVan.EditingUI.KeyFramePropertyViewModel CreateKeyFramePropertyViewModel(KeyFrame k, EffectItemViewModel v)
        {
            return new RubberBandingPropertyViewModel(k as KeyFrame, v);
        }

       
        /// <summary>
        /// Removes the subscription made in the constructor; a fresh delegate with the same target
        /// and method compares equal, so it detaches the original handler and the keyframe set no
        /// longer holds this view model.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ((EffectItem)DataModel).KeyFrameSet.PropertyChanged -= new PropertyChangedEventHandler(KeyFrameSet_PropertyChanged);

            base.Dispose(disposing);
        }
        protected override void OnModelPropertyChanged(string name)
        {
            base.OnModelPropertyChanged(name);
            // Duration only affects the single-keyframe case, where the one line runs from the
            // keyframe to the end of the item.
            if (name == "Duration")
            {
                UpdateLines();
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Holds one line per pair of neighbouring enabled keyframes, or exactly one line when
        /// there is a single keyframe.
        /// </summary>
        private ObservableCollection<RubberBandingLineViewMode> _keyframelines = new ObservableCollection<RubberBandingLineViewMode>();
        /// <summary>
        /// Read by `SetSelectedContent` to decide whether selecting the inner item selects this
        /// view model instead.
        /// </summary>
        private bool _isRubberBandingView = true;
        public bool IsRubberBandingView
        {
            get
            {
                return _isRubberBandingView;
            }
            set
            {
                if (_isRubberBandingView != value)
                {
                    _isRubberBandingView = value;
                    OnPropertyChanged("IsRubberBandingView");
                }
            }
        }

        public ObservableCollection<RubberBandingLineViewMode> KeyFrameLines
        {
            get
            {
                return _keyframelines;
            }
        }
        #endregion
        #region Command
        
        /// <summary>
        /// A new command object is built on each read; the bound element passes itself as the
        /// parameter so the handlers can attach to it.
        /// </summary>
        public System.Windows.Input.ICommand RubberBandingLoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnRubberBandingLoaded);
            }
        }

        public System.Windows.Input.ICommand RubberBandingUnLoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnRubberBandingUnLoaded);
            }
        }
        /// <summary>
        /// Preview events tunnel from the root down, so these handlers run before child elements
        /// such as keyframe thumbs handle the click.
        /// </summary>
        void OnRubberBandingLoaded(object sender)
        {
            FrameworkElement a = sender as FrameworkElement;
            if (a != null)
            {
                a.PreviewMouseLeftButtonDown +=new MouseButtonEventHandler(container_PreviewMouseLeftButtonDown);
                a.PreviewMouseMove +=new MouseEventHandler(container_PreviewMouseMove);
                a.PreviewMouseLeftButtonUp +=new MouseButtonEventHandler(container_PreviewMouseLeftButtonUp);
                a.PreviewMouseRightButtonDown += new MouseButtonEventHandler(container_PreviewMouseRightButtonDown);

            }
        }

        void OnRubberBandingUnLoaded(object sender)
        {
            FrameworkElement a = sender as FrameworkElement;
            if (a != null)
            {
                a.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(container_PreviewMouseLeftButtonDown);
                a.PreviewMouseMove -= new MouseEventHandler(container_PreviewMouseMove);
                a.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(container_PreviewMouseLeftButtonUp);
                a.PreviewMouseRightButtonDown -= new MouseButtonEventHandler(container_PreviewMouseRightButtonDown);
            }
        }

        void container_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            SubEffect_PreviewMouseRightButtonDown(sender, e);
        }
        /// <summary>
        /// `_isNeedMouseUp` is set only when an already selected thumb is pressed without Shift or
        /// Ctrl; if no drag happened, release narrows the selection to that keyframe, while a drag
        /// leaves the selection as it was at the press.
        /// </summary>
        void container_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_keyFrameDragHelper.IsInDragging && _isNeedMouseUp )
            {
                this.ResetKeyFrameSelected();
                if (_keyFrameDragHelper.DraggingKeyFrame != null)

                    _keyFrameDragHelper.DraggingKeyFrame.IsSelected = true;
            }
            // Cleared on every release, and the move is ended even when none was started, so the
            // next press begins from a clean state.
            _isNeedMouseUp = false;

            _keyFrameDragHelper.EndMove();
        }

        void container_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Uses the same element as the press, so positions passed to `Moving` share the
            // coordinate space given to `StartMove`.
            Point mouseP = Mouse.GetPosition(sender as FrameworkElement);
            _keyFrameDragHelper.Moving(mouseP);
        }
        void container_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isNeedMouseUp = false;
            var p = ParentItem;
            // A locked item or one without a parent swallows the press so nothing beneath reacts
            // to it.
            if (p == null || p.IsLocked)
            {
                e.Handled = true;
                return;
            }
            var t = p.Timeline;
            if (t != null && t.SelectedTool == ToolButtonValue.SelectTool)
            {

                if (this.IsSelected)
                {

                    FrameworkElement contain = sender as FrameworkElement;
                    Point mouseP = Mouse.GetPosition(contain);
                    // A press on a line segment creates a keyframe at the mouse position and
                    // starts dragging it at once, so press-and-drag places a new keyframe.
                    if (IsKeyFrameEnable && e.OriginalSource is System.Windows.Shapes.Line && this.IsSelected)
                    {

                        // Wire-removal effects check a different license limitation from other
                        // effects; a value of zero or less swallows the press before any keyframe
                        // is created.
                        if (EffectType == EffectType.TYPE_WIRE_REMOVAL)
                        {
                            var antiFactor = LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.ANTI_FACTOR, false, true);
                            if (antiFactor <= 0)
                            {
                                e.Handled = true;
                                return;
                            }
                        }
                        else
                        {
                            var cloningCount = LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.CLONING_KEY_FRAME, false, true);
                            if (cloningCount <= 0)
                            {
                                e.Handled = true;
                                return;
                            }
                        }

                        var keyFrame = _keyFrameDragHelper.CreateKeyFrame(contain,
                            mouseP,
                               _model as EffectItem);
                        _keyFrameDragHelper.StartMove(contain,
                                mouseP,
                                keyFrame);
                    }
                    else if (IsKeyFrameEnable && this.IsSelected && e.OriginalSource is System.Windows.Shapes.Rectangle
                        && (e.OriginalSource as FrameworkElement).Name == "KeyFrameThumbRectangle" && e.ClickCount==1)
                    {
                        var keyFrame = (e.OriginalSource as FrameworkElement).DataContext as KeyFramePropertyViewModel;
                        if (contain != null && keyFrame != null)
                        {
                            // Shift or Ctrl toggles only this keyframe and keeps the others
                            // selected.
                            if ((Keyboard.Modifiers & (System.Windows.Input.ModifierKeys.Shift | System.Windows.Input.ModifierKeys.Control)) != 0)
                            {
                                keyFrame.IsSelected = !keyFrame.IsSelected;
                            }
                            else
                            {
                                if (!keyFrame.IsSelected)
                                {
                                    this.ResetKeyFrameSelected();
                                    keyFrame.IsSelected = true;
                                }
                                else
                                {
                                    _isNeedMouseUp = true;
                                }
                            }
                            // Checked after the toggle, so a thumb just toggled off is not
                            // dragged; the license check is repeated here because this path does
                            // not pass through the line-segment branch.
                            if (keyFrame.IsSelected)
                            {
                                if (EffectType == EffectType.TYPE_WIRE_REMOVAL)
                                {
                                    var antiFactor = LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.ANTI_FACTOR, false, true);
                                    if (antiFactor <= 0)
                                    {
                                        e.Handled = true;
                                        return;
                                    }
                                }
                                else
                                {
                                    var cloningCount = LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.CLONING_KEY_FRAME, false, true);
                                    if (cloningCount <= 0)
                                    {
                                        e.Handled = true;
                                        return;
                                    }
                                }
                                _keyFrameDragHelper.StartMove(contain,
                                  mouseP,
                                  keyFrame);
                            }
                        }
                    }
                }
            }
            // A press on the empty Grid background clears keyframe selection; this also runs when
            // another tool is active, but not after any of the early returns above.
            if (e.OriginalSource is Grid)
            {
                this.ResetKeyFrameSelected();
            }
        }
        #endregion
        #region KeyFrame Events

        /// <summary>
        /// Any property change on the keyframe set rebuilds the lines, whichever property it is.
        /// </summary>
        protected void KeyFrameSet_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateLines();
        }
        #endregion
        #region Constructor

        public RubberBandingViewModel(EffectItem item, TreeViewItemViewModel parent)
            : base(item, parent)
        {
            item.KeyFrameSet.PropertyChanged += new PropertyChangedEventHandler(KeyFrameSet_PropertyChanged);
            // Builds the initial lines so keyframes that already exist are drawn before any change
            // event arrives.
            UpdateLines();
        }
        #endregion

        internal override void SetSelectedContent(VisualItemViewModel selectedContent)
        {
            // While the rubber-band view is shown, selecting this item's inner `SelectItem` makes
            // this view model the selected content instead.
            if (IsRubberBandingView && (selectedContent == this.SelectItem))
            {
                base.SetSelectedContent(this);

            }
            else
            {
                base.SetSelectedContent(selectedContent);
            }
        }
        
        

        #region Methods

        /// <summary>
        /// Keeps the existing line objects and resizes the collection only by the difference, so
        /// bound visuals are reused rather than recreated.
        /// </summary>
        protected void UpdateLines()
        {
            if (KeyFrames.Count == 0)
            {
                _keyframelines.Clear();
                return;
            }
            if (KeyFrames.Count == 1)
            {
                // One keyframe needs one line; the first line is kept and the rest dropped.
                if (_keyframelines.Count > 1)
                {
                    RubberBandingLineViewMode fir = _keyframelines[0];
                    _keyframelines.Clear();
                    _keyframelines.Add(fir);
                }
                if (_keyframelines.Count == 0)
                    _keyframelines.Add(new RubberBandingLineViewMode(this));

                // The single keyframe is used whether or not it is enabled, and the line is flat
                // at its value. Example: position 40, value 0.5, Duration 100 gives a line from
                // (40, 0.5) to (100, 0.5).
                RubberBandingLineViewMode l = _keyframelines[0];
                RubberBandingPropertyViewModel t = KeyFrames[0] as RubberBandingPropertyViewModel;
                l.X1 = t.Position;
                l.X2 = Duration;

                l.Y1 = t.DataModel.Value;
                l.Y2 = t.DataModel.Value;
                return;
            }
            // Disabled keyframes are left out, so a line bridges straight across them.
            List<RubberBandingPropertyViewModel> listKeyFrame = new List<RubberBandingPropertyViewModel>();
            foreach (var k in KeyFrames)
            {
                if (k.IsEnable)
                {
                    listKeyFrame.Add(k as RubberBandingPropertyViewModel);
                }
            }
            // Sorted by position so each line joins time-adjacent keyframes, whatever order
            // KeyFrames holds them in.
            listKeyFrame.Sort((v1, v2) => v1.Position.CompareTo(v2.Position));
            if (listKeyFrame.Count - 1 != _keyframelines.Count)
            {
                // Positive delta trims surplus lines from the end; negative adds new ones. If no
                // keyframe is enabled the target is zero lines, so every line is removed.
                int delta = _keyframelines.Count - Math.Max(listKeyFrame.Count - 1, 0);
                if (delta > 0)
                {
                    
                    for (; delta > 0; delta--)
                        _keyframelines.RemoveAt(_keyframelines.Count - 1);
                }
                else
                {
                    for (; delta < 0; delta++)
                        _keyframelines.Add(new RubberBandingLineViewMode(this));
                }
            }
            // After resizing there are one fewer lines than enabled keyframes, so `i + 1` stays in
            // range. Example: enabled positions 30, 10, 20 with values c, a, b sort to 10, 20, 30
            // and give lines (10, a)-(20, b) and (20, b)-(30, c).
            for (int i = 0; i < _keyframelines.Count; i++)
            { 
                 RubberBandingLineViewMode l = _keyframelines[i];
                RubberBandingPropertyViewModel t = listKeyFrame[i];
                RubberBandingPropertyViewModel n = listKeyFrame[i +1];
                l.X1 = t.Position;
                l.Y1 = t.DataModel.Value;

                l.X2 = n.Position;
                l.Y2 = n.DataModel.Value;
            }
        }

        #endregion
        #region Property Rubberbanding

        protected int _draggingDirection;
        protected double _draggingVertical;
        protected double _draggingHorizontal;
        protected Point _prevMousePoint;
        #endregion

    }
}
