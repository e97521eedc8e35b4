/*
 * Backs a transition block on the editing timeline. It exposes the transition's timing, type and
 * display state to the view, and falls back to the parent clip's timing when no transition model
 * is attached. When the view loads, the class hooks mouse and thumb events. Dragging a left or
 * right thumb shows a trim in an adorner and commits the new start or length in a history unit on
 * release, while In and Out transitions hand those thumb drags to the parent clip's event helper.
 * Crossed transitions can also be moved along the cut after OnDragBegin, shown in the parent
 * clip's fade-in adorner, and QueryInsertTransition computes the default placement for a new
 * transition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using SelleVan.Common;
using SelleVan.Editing;
using System.Windows.Input;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SelleVan.Movie.Interface;
using SelleVan.NVResources;
using Ellemex.License;
using Track = SelleVan.Editing.Track;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Implements IDragBeginHandler so the drag machinery can start moving a crossed transition.
    /// The DragAdorner and GetRelativeOffset members give no adorner and a zero offset.
    /// </summary>
    public class TransitionItemViewModel : VisualItemViewModel, IDragBeginHandler
    {
        /// <summary>
        /// Layer and adorner for the trim preview. Each thumb DragStarted handled here creates
        /// them, and the matching DragCompleted removes the adorner while a trim is active.
        /// </summary>
        AdornerLayer              _adornerLayer;
        EditingToolAdorner        _adorner;
        /// <summary>
        /// Ancestor element named ContentRoot, looked up in OnLoaded and cleared in OnUnLoaded.
        /// </summary>
        FrameworkElement          _parentView;
        /// <summary>
        /// Pixel shift of the trimmed edge during a thumb drag, reset to 0 on drag start. The left
        /// trim moves the preview's left edge by this amount, and the right trim widens the preview
        /// by it.
        /// </summary>
        double                    _offset;
        /// <summary>
        /// Set by OnDragBegin for crossed transitions. While true, MouseMove shows a move preview
        /// instead of updating the cut UI, and releasing the left button commits the move.
        /// </summary>
        bool                      _isDragging;
        /// <summary>
        /// True from a thumb DragStarted handled by this class until its DragCompleted. DragDelta
        /// and DragCompleted change nothing without it.
        /// </summary>
        bool                      _isTrimming;
        /// <summary>
        /// Pixel width from the parent clip's start to this transition's start, taken when a move
        /// drag begins. It is negative for a crossed transition that starts before the clip.
        /// </summary>
        double                    _originalOffset;
        /// <summary>
        /// Remembers that the pointer was over the crossed part. Leaving that part then clears the
        /// previous clip's cut UI once rather than on every move.
        /// </summary>
        bool                      _isMovingCorssed;
        bool                      _isValid;
        /// <summary>
        /// Target edge time of the current trim, or -1 when no trim is pending.
        /// </summary>
        long                      _finalTime = -1;
        /// <summary>
        /// Pointer position in the view where a move drag began; MouseMove measures the horizontal
        /// offset from it.
        /// </summary>
        Point _startPoint = new Point(0, 0);

        /// <summary>
        /// Command bound to double-click; it runs only while the transition is valid.
        /// </summary>
        class DoubleClickCommand : ViewModelCommandBase<TransitionItemViewModel>
        {
            public DoubleClickCommand(TransitionItemViewModel viewModel)
                : base(viewModel, true)
            {
            }

            public override bool CanExecuteExternal(object parameter)
            {
                // Execution follows IsValid, so an invalid placeholder ignores double-clicks.
                return viewModel.IsValid;
            }

            public override void Execute(Object parameter)
            {
                viewModel.OnDoubleClick();
            }

        }

        public TransitionItemViewModel(TransitionItem item, TreeViewItemViewModel parent)
            : base(item, parent)
        {
        }

        /// <summary>
        /// Builds an item with no model. Its start and length are then read from the parent clip,
        /// and writes to them are dropped.
        /// </summary>
        public TransitionItemViewModel(TreeViewItemViewModel parent)
            :base(parent)
        {
        }

        /// <summary>
        /// Always reports 99999. The setter stores nothing and only raises a change notification.
        /// </summary>
        public override int ZIndex
        {
            get
            {
                return 99999;
            }
            set
            {
                OnPropertyChanged("ZIndex");
            }
        }

        public Guid ID
        {
            get
            {
                return (_model as TransitionItem).NeeGuid;
            }
        }

        public SourceItemViewModel ParentItem
        {
            get
            {
                return Parent as SourceItemViewModel;
            }
        }

        public SourceItemViewModel CrossItem { get; set; }

        /// <summary>
        /// Hides the base DataModel so that swapping the model also moves the property-changed
        /// subscription from the old model to the new one, then re-runs OnAddedToTrack and
        /// refreshes IsSelected. Assigning the model already held does nothing.
        /// </summary>
        new internal VisualItem DataModel
        {
            get
            {
                return base.DataModel;
            }
            set
            {
                if (_model != value)
                {
                    if (_model != null)
                    {
                        (_model as DataModel).PropertyChanged -= VisuaiItem_PropertyChanged;
                    }

                    if (value != null)
                    {
                        (value as DataModel).PropertyChanged += VisuaiItem_PropertyChanged;
                    }
                    

                    _model = value;

                    OnAddedToTrack();

                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public bool IsMouseOverCrossed
        {
            get
            {
                // Only a crossed transition with a model can report true. The pointer X inside the
                // view is turned into a timeline time counted from this transition's start. For
                // example, start 900 and a pointer worth 50 give 950, which is before a parent
                // start of 1000, so the pointer is over the part before the clip.
                if (DataModel != null && TransitionType == TransitionType.VTransitionTypeCrossed)
                {
                    Point p = MouseUtilities.GetMousePosition(_view);

                    return (StartTime + TimeLineConstant.ConvertUIWidthToTime(Timeline.Zoom, p.X)) < ParentItem.StartTime;
                }

                return false;
            }
        }

        public bool IsMouseOver
        {
            get
            {
                // False while no view is loaded.
                return _view != null ? _view.IsMouseOver : false;
            }
        }

        public override long Duration
        {
            get
            {
                // Without a model the transition reads as spanning its whole parent clip, and the
                // setter drops the value.
                if (DataModel != null)
                {
                    return base.Duration;
                }
                else
                {
                    return ParentItem.Duration;
                }
            }
            set
            {
                if (DataModel != null)
                {
                    base.Duration = value;
                }
            }
        }

        public override long StartTime
        {
            get
            {
                // Same fallback as Duration: a placeholder starts where its parent clip starts.
                if (DataModel != null)
                {
                    return base.StartTime;
                }
                else
                {
                    return ParentItem.StartTime;
                }
            }
            set
            {
                if (DataModel != null)
                {
                    base.StartTime = value;
                }
            }
        }

        public override bool IsLocked
        {
            get
            {
                // A placeholder is never locked, and setting the lock on it is ignored.
                return (DataModel != null && base.IsLocked);
            }
            set
            {
                if (DataModel != null)
                {
                    base.IsLocked = value;
                }
            }
        }

        public override string Name
        {
            get
            {
                // A placeholder has no name.
                if (DataModel != null)
                {
                    return base.Name;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if(DataModel != null)
                {
                    base.Name = value;
                }
            }
        }

        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                // Keeps the old value so that only real changes touch the track. The track gains
                // this item only on a false-to-true change and loses it only on true-to-false, so
                // setting the same value twice adds or removes nothing.
                bool old = _isValid;

                _isValid = value;

                // Becoming valid refreshes the bound timing, thumbnail and name, since a
                // placeholder reported the parent's values. Becoming invalid drops any selection.
                if (value)
                {
                    OnPropertyChanged("StartTime");
                    OnPropertyChanged("Duration");
                    OnPropertyChanged("ThumbnailSource");
                    OnPropertyChanged("Name");
                }
                else
                {
                    if (IsSelected)
                    {
                        UnSetSelected();
                    }
                }

                if (ParentItem != null)
                {
                    // The track is found from the parent clip; with no track the registration step
                    // is skipped but the notification is still raised.
                    TrackViewModel track = ParentItem.FindParent<TrackViewModel>();

                    if (track != null)
                    {
                        // Adding also requires the parent clip to be a direct child of that track.
                        if (value && !old && track.Children.Contains(ParentItem))
                        {
                            track.AddTransitionItem(this);
                        }
                        else if (!value)
                        {
                            if (old)
                            {
                                track.RemoveTransitionItem(this);
                            }
                        }
                    }
                }

                OnPropertyChanged("IsValid");
            }
        }

        public TransitionType TransitionType
        {
            get
            {
                // A missing model reads as no transition. QueryInsertTransition relies on this
                // when it checks the fade-in type without a model test.
                if (_model == null)
                {
                    return TransitionType.VTransitionTypeNoTransition;
                }

                return (_model as TransitionItem).TransitionType;
            }
            set
            {
                if (_model != null)
                {
                    (_model as TransitionItem).TransitionType = value;
                }
            }
        }

        public AudioFadeType AudioFadeType
        {
            get
            {
                // Also returns no fade when the model is not a TransitionItem.
                if (_model == null || !(_model is TransitionItem))
                {
                    return AudioFadeType.AudioFadeTypeNoFade;
                }

                return (_model as TransitionItem).AudioFadeType;
            }
        }

        public bool IsPropertyExpanded
        {
            get
            {
                if (_model == null)
                {
                    return false;
                }

                return (_model as TransitionItem).IsPropertyExpanded;
            }
            set
            {
                if (_model != null)
                {
                    (_model as TransitionItem).IsPropertyExpanded = value;
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                // A placeholder reads as visible.
                if (_model == null)
                {
                    return true;
                }

                return (_model as TransitionItem).IsVisible;
            }
            set
            {
                if (_model != null)
                {
                    // When the license limitation value for transitions is zero or less, the
                    // change is dropped silently.
                    if (LicenseHelper.GetLimitationValue(LicenseLimitationId.EditingTransitionCount) <= 0)
                    {
                        return;
                    }

                    string undoKey = "IsVisible";

                    // The model change is grouped in a history unit named by undoKey, with a
                    // callback that calls OnTimelineChanged.
                    History.Start
                    (
                        undoKey,
                        () =>
                        {
                            EditingViewSolution.OnTimelineChanged();
                        }
                    );

                    (_model as TransitionItem).IsVisible = value;

                    History.Commit();
                }
            }
        }

        public PropertySet TransitionProperty
        {
            get
            {
                return (_model as TransitionItem).TransitionProperty;
            }
        }

        public ItemEventHelper ParentItemEventHelper
        {
            get
            {
                if (ParentItem == null)
                {
                    return null;
                }

                return ParentItem.ItemEventHelper;
            }
        }

        public bool IsCustom
        {
            get
            {
                return (_model as TransitionItem).IsCustom;
            }
        }

        public ICommand IDoubleClickCommand
        {
            get
            {
                // A new command object is built on each read.
                return new DoubleClickCommand(this);
            }
        }

        public ICommand SetDurationCommand
        {
            get
            {
                // Opens the duration dialog for the model unless the license limitation value is
                // zero or less. The can-execute check always returns true.
                return new DelegateCommand<object>((param) =>
                {
                    if (LicenseHelper.GetLimitationValue(LicenseLimitationId.EditingTransitionCount) <= 0)
                    {
                        return;
                    }

                    var model = DataModel as TransitionItem;

                    SetTransDurationViewModel.Open(model);
                },
                 (param) =>
                 {
                     return true;
                 });
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the mouse handlers that OnLoaded hooked on the view, if a view is still
                // attached.
                if (_view != null)
                {
                    _view.MouseLeftButtonDown -= element_MouseLeftButtonDown;
                    _view.MouseMove -= element_MouseMove;
                    _view.MouseLeave -= element_MouseLeave;
                    _view.MouseLeftButtonUp -= element_PreviewMouseLeftButtonUp;
                    _view.PreviewMouseRightButtonDown -= element_PreviewMouseRightButtonDown;
                }
            }

            base.Dispose(disposing);
        }

        public override void RemoveItSelf(TrackOperateMode mode)
        {
            // Removal is delegated to the parent clip; the mode argument is not used here.
            ParentItem.RemoveTransition(this);
        }

        protected override void OnLoaded(Object sender)
        {
            // The loaded element becomes _view, which the trim, cursor and drag code read. Every
            // handler hooked here is unhooked by name in OnUnLoaded, so the two lists must stay in
            // step.
            FrameworkElement element = sender as FrameworkElement;

            if (element != null)
            {
                element.MouseLeftButtonDown += element_MouseLeftButtonDown;
                element.MouseLeftButtonUp += element_PreviewMouseLeftButtonUp;
                element.MouseMove += element_MouseMove;
                element.MouseLeave += element_MouseLeave;
                element.PreviewMouseRightButtonDown += element_PreviewMouseRightButtonDown;

                _view = element;
                _parentView = element.FindParentByName("ContentRoot");

                // Thumbs are found by name. When a thumb is missing, that edge simply gets no trim
                // handling.
                Thumb itemLeftThumb  = _view.FindName("ItemLeftThumb")  as Thumb;
                Thumb itemRightThumb = _view.FindName("ItemRightThumb") as Thumb;

                if (itemLeftThumb != null)
                {
                    itemLeftThumb.DragDelta += LeftThumb_DragDelta;
                    itemLeftThumb.DragStarted += LeftThumb_DragStarted;
                    itemLeftThumb.DragCompleted += LeftThumb_DragCompleted;
                    itemLeftThumb.MouseEnter += LeftThumb_MouseEnter;
                }

                if (itemRightThumb != null)
                {
                    itemRightThumb.DragDelta += RightThumb_DragDelta;
                    itemRightThumb.DragStarted += RightThumb_DragStarted;
                    itemRightThumb.DragCompleted += RightThumb_DragCompleted;
                    itemRightThumb.MouseEnter += RightThumb_MouseEnter;
                }

                if (element.ContextMenu != null)
                {
                    element.ContextMenu.Opened += ContextMenu_Opened;
                }
            }
        }

        protected override void OnUnLoaded(Object sender)
        {
            FrameworkElement element = sender as FrameworkElement;

            if (element != null)
            {
                element.MouseLeftButtonDown -= element_MouseLeftButtonDown;
                element.MouseLeftButtonUp -= element_PreviewMouseLeftButtonUp;
                element.MouseMove -= element_MouseMove;
                element.MouseLeave -= element_MouseLeave;
                element.PreviewMouseRightButtonDown -= element_PreviewMouseRightButtonDown;

                Thumb itemLeftThumb  = element.FindName("ItemLeftThumb")  as Thumb;
                Thumb itemRightThumb = element.FindName("ItemRightThumb") as Thumb;

                if (itemLeftThumb != null)
                {
                    itemLeftThumb.DragDelta -= LeftThumb_DragDelta;
                    itemLeftThumb.DragStarted -= LeftThumb_DragStarted;
                    itemLeftThumb.DragCompleted -= LeftThumb_DragCompleted;
                    itemLeftThumb.MouseEnter -= LeftThumb_MouseEnter;
                }

                if (itemRightThumb != null)
                {
                    itemRightThumb.DragDelta -= RightThumb_DragDelta;
                    itemRightThumb.DragStarted -= RightThumb_DragStarted;
                    itemRightThumb.DragCompleted -= RightThumb_DragCompleted;
                    itemRightThumb.MouseEnter -= RightThumb_MouseEnter;
                }

                if (element.ContextMenu != null)
                {
                    element.ContextMenu.Opened -= ContextMenu_Opened;
                }

                // Clearing _view makes IsMouseOver read false and stops OnDragBegin from starting
                // a move.
                _view = null;
                _parentView = null;
            }
        }
       
        void OnDoubleClick()
        {
            // Asks listeners to open the property panel for the model. If a timeline ancestor
            // exists, it then expands the property tab whenever the effect palette or its property
            // section is collapsed.
            EditingSolution.GetEvent<ItemActionEvent>().Publish
            (
                new ItemActionEventArgs
                (
                    ItemAction.ItemActionOpenProperty,
                    DataModel
                )
            );

            TimelineViewModel timeLine = FindParent<TimelineViewModel>();

            if (timeLine != null)
            {
                if( !EditingViewSolution.EditViewModel.IsEffectPaletteExpanded ||
                    !EditingViewSolution.EditViewModel.EffectPaletteViewModel.IsPropertyExpanded )
                {
                    EditingSolution.GetEvent<PropertyExpandTabEvent>().Publish(EventArgs.Empty);
                }


                // Publishes a time change toward the transition start only when the playhead is
                // outside [StartTime, StartTime + Duration]. For example, with a transition at
                // 1000 for 500, a playhead at 5000 triggers the event and one at 1200 does not.
                if (timeLine.CurrentTime < StartTime || timeLine.CurrentTime > StartTime + Duration)
                {
                    EditingSolution.GetEvent<MovieTimeShowChangedEvent>().Publish(new MovieTimeShowChangedEventArgs(timeLine.CurrentTime, StartTime));
                }

                // Finally announces this transition as the item added to the property view.
                EditingSolution.GetEvent<PropertyActionEvent>().Publish(new PropertyActionEventArgs(PropertyAction.PropertyActionAdd, this));
            }
        }

        void LeftThumb_MouseEnter(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Shows the left-trim cursor on a valid transition that is not In. An In transition
            // shows it only when the parent clip reports that a left trim is available, because
            // its left-thumb drags go to the clip. Otherwise the thumb copies the view's cursor.
            if (IsValid && TransitionType != TransitionType.VTransitionTypeIn)
            { 
                (sender as Thumb).Cursor = CursorHelper.TrimLeft;
            }
            else if(TransitionType == TransitionType.VTransitionTypeIn &&
                    ParentItem != null && ParentItem.ItemEventHelper != null &&
                    ParentItem.ItemEventHelper.IsLeftTrimAvailable())
            {
                (sender as Thumb).Cursor = CursorHelper.TrimLeft;
            }
            else
            {
                (sender as Thumb).Cursor = _view.Cursor;
            }
        }

        void RightThumb_MouseEnter(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Mirrors the left thumb: Out transitions show the trim cursor only when the parent
            // clip allows a right trim.
            if (IsValid && TransitionType != TransitionType.VTransitionTypeOut)
            {
                (sender as Thumb).Cursor = CursorHelper.TrimRight;
            }
            else if(TransitionType == TransitionType.VTransitionTypeOut &&
                    ParentItem != null && ParentItem.ItemEventHelper != null &&
                    ParentItem.ItemEventHelper.IsRightTrimAvailable())
            {
                (sender as Thumb).Cursor = CursorHelper.TrimRight;
            }
            else
            {
                (sender as Thumb).Cursor = _view.Cursor;
            }
        }

        void RightThumb_DragCompleted(System.Object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Out transitions forward the right edge to the parent clip's helper, as DragStarted
            // and DragDelta do, so a drag that began on the clip also ends there.
            if (TransitionType == TransitionType.VTransitionTypeOut &&
                (ParentItem != null && ParentItem.ItemEventHelper != null))
            {
                ParentItem.ItemEventHelper.RightThumb_DragCompleted(sender, e);
                return;
            }

            // Runs only after a trim this class started. The preview is removed before the checks
            // so it disappears whatever the outcome.
            if (ParentItem != null && _isTrimming)
            {
                _adornerLayer.Remove(_adorner);
                _isTrimming = false;

                // No change is recorded when the edge ended where it began.
                if ((StartTime + Duration) != _finalTime)
                {
                    // With the license limitation value at zero or less, the trim is discarded and
                    // the model keeps its old length.
                    if (LicenseHelper.GetLimitationValue(LicenseLimitationId.EditingTransitionCount) <= 0)
                    {
                        _finalTime = -1;
                        return;
                    }

                    History.Start
                    (
                        "UndoUnit_LeftTrimTransition",
                        () =>
                        {
                            EditingViewSolution.OnTimelineChanged();
                        }
                    );

                    // The start stays fixed and only the length changes; for example, start 1000
                    // and a target end of 1300 give duration 300.
                    Duration = _finalTime - StartTime;

                    History.Commit();

                    _finalTime = -1;
                }
            }
        }

        void RightThumb_DragStarted(System.Object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            if (TransitionType == TransitionType.VTransitionTypeOut &&
                (ParentItem != null && ParentItem.ItemEventHelper != null))
            {
                ParentItem.ItemEventHelper.RightThumb_DragStarted(sender, e);
                return;
            }

            if (ParentItem != null)
            {
                // Selects this item before the preview appears.
                Timeline.SetSelector(this);

                // The preview starts by covering the whole view. _finalTime starts at the current
                // end, so a release without movement changes nothing.
                _adornerLayer = AdornerLayer.GetAdornerLayer(_view);
                _adorner = new EditingToolAdorner(_view, AdornerType.Trim);
                _adornerLayer.Add(_adorner);

                _isTrimming = true;
                _finalTime = StartTime + Duration;
                _adorner.Rect = new Rect(0.0, 0.0, _view.RenderSize.Width, _view.RenderSize.Height);
                _offset = 0;
            }
        }

        void RightThumb_DragDelta(System.Object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (TransitionType == TransitionType.VTransitionTypeOut &&
                (ParentItem != null && ParentItem.ItemEventHelper != null) )
            {
                ParentItem.ItemEventHelper.RightThumb_DragDelta(sender, e);
                return;
            }
            
            // The change is treated as the total displacement since the drag started. StartTime
            // and Duration are not written until DragCompleted, so every delta is measured from
            // the original end.
            double horizonalChange = e.HorizontalChange;

            //The correspond pixels on panel
            horizonalChange = TimeLineConstant.GetRoundUIWidthFromUIWidth(Timeline.Zoom, horizonalChange);

            if (ParentItem != null && _isTrimming)
            {
                // Turns the rounded pixel change into time and adds it to the current end.
                long finalTime = TimeLineConstant.ConvertUIWidthToTime(Timeline.Zoom, horizonalChange) + StartTime + Duration;

                // The bounds start as this transition's start and the parent clip's end, then
                // QueryLimitedTime adjusts them for this clip, this type and the false flag.
                long maxStartTime = StartTime;
                long maxEndTime   = ParentItem.StartTime + ParentItem.Duration;

                TransitionItem.QueryLimitedTime(ref maxStartTime, ref maxEndTime, ParentItem.DataModel as SourceItem, TransitionType, false);

                // Inside the bounds the drag is followed exactly. Outside, the end snaps to the
                // bound on the side the drag went, and the offset is recomputed from time.
                // Example: start 1000, duration 500, max end 1600; a drag worth +300 gives 1800,
                // so the end becomes 1600 and _offset becomes the width of 100.
                if (finalTime >= maxStartTime && finalTime <= maxEndTime)
                {
                    _offset    = horizonalChange;
                    _finalTime = finalTime;
                }
                else if (horizonalChange > 0)
                {
                    // Recomputed only when the clamp first applies, so further drags past the
                    // bound leave the offset as it is.
                    if (_finalTime != maxEndTime)
                    {
                        _finalTime = maxEndTime;

                        _offset = TimeLineConstant.ConvertTimeToUIWidth(Timeline.Zoom, maxEndTime - StartTime - Duration);
                    }
                }
                else
                {
                    if (_finalTime != maxStartTime)
                    {
                        _finalTime = maxStartTime;

                        _offset = TimeLineConstant.ConvertTimeToUIWidth(Timeline.Zoom, maxStartTime - StartTime - Duration);
                    }
                }

                // The preview width is floored at zero when a negative offset exceeds the view
                // width.
                var adornerWidth = (_view.RenderSize.Width + _offset) > 0 ? (_view.RenderSize.Width + _offset) : 0.0;

                _adorner.Rect = new Rect(0.0, 0.0, adornerWidth, _view.RenderSize.Height);
            }
        }

        void LeftThumb_DragCompleted(System.Object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (TransitionType == TransitionType.VTransitionTypeIn &&
                (ParentItem != null && ParentItem.ItemEventHelper != null) )
            {
                ParentItem.ItemEventHelper.LeftThumb_DragCompleted(sender, e);
                return; //can't use LeftThumb trim off Transition
            }

            // Same flow as the right edge, but the target here is the start time.
            if (ParentItem != null && _isTrimming)
            {
                _adornerLayer.Remove(_adorner);
                _isTrimming = false;

                if (StartTime != _finalTime)
                {
                    if (LicenseHelper.GetLimitationValue(LicenseLimitationId.EditingTransitionCount) <= 0)
                    {
                        _finalTime = -1;
                        return;
                    }

                    History.Start
                    (
                        "UndoUnit_LeftTrimTransition",
                        () =>
                        {
                            EditingViewSolution.OnTimelineChanged();
                        }
                    );

                    // Duration must be computed before StartTime changes so that the end stays
                    // put. Start 1000, duration 500 and target 1200 give duration 300 and start
                    // 1200, still ending at 1500. Setting StartTime first would leave the duration
                    // at 500 and move the end to 1700.
                    Duration = Duration + StartTime - _finalTime;
                    StartTime = _finalTime;

                    History.Commit();

                    _finalTime = -1;
                }
            }
        }

        void LeftThumb_DragStarted(System.Object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            if (TransitionType == TransitionType.VTransitionTypeIn &&
                (ParentItem != null && ParentItem.ItemEventHelper != null) )
            {
                ParentItem.ItemEventHelper.LeftThumb_DragStarted(sender, e);
                return; //can't use LeftThumb trim off Transition
            }

            if (ParentItem != null)
            {
                Timeline.SetSelector(this);

                _adornerLayer = AdornerLayer.GetAdornerLayer(_view);
                _adorner = new EditingToolAdorner(_view, AdornerType.Trim);
                _adornerLayer.Add(_adorner);

                _isTrimming = true;
                // For the left edge, the target begins at the current start.
                _finalTime = StartTime;
                _adorner.Rect = new Rect(0.0, 0.0, _view.RenderSize.Width, _view.RenderSize.Height);
                _offset = 0;
            }
        }

        void LeftThumb_DragDelta(System.Object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (TransitionType == TransitionType.VTransitionTypeIn &&
                (ParentItem != null && ParentItem.ItemEventHelper != null) )
            {
                ParentItem.ItemEventHelper.LeftThumb_DragDelta(sender, e);
                return;
            }

            double horizonalChange = e.HorizontalChange;

            //The correspond pixels on panel
            horizonalChange = TimeLineConstant.GetRoundUIWidthFromUIWidth(Timeline.Zoom, horizonalChange);

            if (ParentItem != null && _isTrimming)
            {
                // The left edge moves by the converted change from the current start.
                long finalTime = TimeLineConstant.ConvertUIWidthToTime(Timeline.Zoom, horizonalChange) + StartTime;

                // The bounds start as the parent clip's start and this transition's end, then
                // QueryLimitedTime adjusts them with the true flag.
                long maxStartTime = ParentItem.StartTime;
                long maxEndTime   = StartTime + Duration;

                TransitionItem.QueryLimitedTime(ref maxStartTime, ref maxEndTime, ParentItem.DataModel as SourceItem, TransitionType, true);

                if (finalTime >= maxStartTime && finalTime <= maxEndTime)
                {
                    _offset = horizonalChange;
                    _finalTime = finalTime;
                }
                else if (horizonalChange > 0)
                {
                    if (_finalTime != maxEndTime)
                    {
                        _finalTime = maxEndTime;

                        // Offsets are measured from the current start; for example, max end 1400
                        // with start 1000 gives the width of 400.
                        _offset = TimeLineConstant.ConvertTimeToUIWidth(Timeline.Zoom, maxEndTime - StartTime);
                    }
                }
                else
                {
                    if (_finalTime != maxStartTime)
                    {
                        _finalTime = maxStartTime;

                        _offset = TimeLineConstant.ConvertTimeToUIWidth(Timeline.Zoom, maxStartTime - StartTime);
                    }
                }

                // The preview's left edge moves by _offset and its width shrinks by the same
                // amount, which keeps the right edge fixed. The width is floored at zero.
                var adornerWidth = (_view.RenderSize.Width - _offset) > 0 ? (_view.RenderSize.Width - _offset) : 0.0;

                _adorner.Rect = new Rect(_offset, 0.0, adornerWidth, _view.RenderSize.Height);
            }
        }
        
        /// <summary>
        /// Computes the default startTime and duration for a transition of the given type on the
        /// parent clip of item, writing them through the ref parameters. In, Out and Crossed always
        /// overwrite both values. Any other type leaves them as passed.
        /// </summary>
        internal static void QueryInsertTransition(ref long startTime,
                                                   ref long duration,
                                                   TransitionItemViewModel item,
                                                   TransitionType type,
                                                   AssetType itemType)
        {
            VisualItem visualItem = item.DataModel;

            SourceItemViewModel source = item.ParentItem;

            //for maximum transition duration
            long maxDuration;
            // The cap comes from the configured audio or video transition duration, converted with
            // the project frame rate.
            bool isAudio = false;
            if (itemType == AssetType.ASSET_TYPE_AUDIO)
            {
                isAudio = true;
                maxDuration = RefTime.DurationToFrameCount(AssetConfiguration.AudioTransitionDuration * RefTime.UNIT_PER_SECOND, EditingViewSolution.Current.Setting.FrameRate.DoubleValue);
            }
            else
            {
                maxDuration = RefTime.DurationToFrameCount(AssetConfiguration.VideoTransitionDuration * RefTime.UNIT_PER_SECOND, EditingViewSolution.Current.Setting.FrameRate.DoubleValue);
            }

            //for adjuct StartTime according limited time
            long maxStartTime = 0;
            // Filled by QueryLimitedTime in whichever case needs the limits.
            long maxEndTime   = 0;

            switch (type)
            {
                case TransitionType.VTransitionTypeIn:
                {
                    // An existing In transition keeps its own start and length.
                    if (source.FadeInTransition.DataModel != null && source.FadeInTransition.TransitionType == TransitionType.VTransitionTypeIn)
                    {
                        startTime = source.FadeInTransition.StartTime;
                        duration  = source.FadeInTransition.Duration;
                    }
                    else
                    {
                        // A new In transition starts at the clip start. Its length is the smaller
                        // of the room up to the limit's end and the cap, and video is also held to
                        // half the clip. Example: clip at 0 for 4000, limit end 3000 and cap 1000
                        // give 1000.
                        startTime = source.StartTime;

                        TransitionItem.QueryLimitedTime(ref maxStartTime, ref maxEndTime, item.ParentItem.DataModel as SourceItem, type, false);

                        duration =  Math.Min(maxEndTime - source.StartTime, maxDuration);

                        if (!isAudio)
                            duration = Math.Min(duration, source.Duration / 2);
                    }
                }
                break;

                case TransitionType.VTransitionTypeOut:
                {
                    if (source.FadeOutTransition.DataModel != null && source.FadeOutTransition.TransitionType == TransitionType.VTransitionTypeOut)
                    {
                        startTime = source.FadeOutTransition.StartTime;
                        duration  = source.FadeOutTransition.Duration;
                    }
                    else
                    {
                        TransitionItem.QueryLimitedTime(ref maxStartTime, ref maxEndTime, item.ParentItem.DataModel as SourceItem, type, true);

                        // For Out, video length is also held to half the clip. The start is pulled
                        // back from the clip end by that length, but not before the limit's start.
                        // Example: clip 0..4000 and cap 1000 give start max(limit start, 3000) and
                        // duration min(1000, 1000) = 1000.
                        var perDuration = isAudio ? maxDuration : Math.Min(maxDuration, source.Duration / 2);

                        startTime = Math.Max(maxStartTime, source.StartTime + source.Duration - perDuration);

                        duration = Math.Min(source.StartTime + source.Duration - startTime, perDuration);
                    }
                }
                break;

                case TransitionType.VTransitionTypeCrossed:
                {
                    // A missing fade-in model reads as no transition, so the else branch handles
                    // it.
                    if (source.FadeInTransition.TransitionType == TransitionType.VTransitionTypeCrossed)
                    {
                        startTime = source.FadeInTransition.StartTime;
                        duration  = source.FadeInTransition.Duration;
                    }
                    else
                    {
                        TransitionItem.QueryLimitedTime(ref maxStartTime, ref maxEndTime, item.ParentItem.DataModel as SourceItem, type, true);

                        // duration1 is the room from the true-flag query, held for video to half
                        // the previous clip. duration2 further down is the room from the
                        // false-flag query, held for video to half this clip.
                        var duration1 = maxEndTime - maxStartTime;
                     
                        SourceItem previousItem = null;

                        if (!isAudio)
                        {
                            Track track = (item.ParentItem.DataModel as SourceItem).FindParent<Track>();

                            if (track != null)
                            {
                                previousItem = track.GetPreviousItem(item.ParentItem.DataModel as SourceItem) as SourceItem;

                                if (previousItem != null)
                                {
                                    duration1 = Math.Min(duration1, previousItem.Duration / 2);
                                }
                            }
                        }

                        long limitedStartTime = 0;
                        long limitedEndTime   = 0;

                        TransitionItem.QueryLimitedTime(ref limitedStartTime, ref limitedEndTime, item.ParentItem.DataModel as SourceItem, type, false);

                        var duration2 = limitedEndTime - limitedStartTime;

                        if (!isAudio)
                        {
                            duration2 = Math.Min(duration2, source.Duration / 2);
                        }
                        // With a previous video clip, the length is twice the smaller room,
                        // limited by the cap and by half of the shorter clip, then centred on the
                        // cut. Previous 3000, clip 4000, cap 1000 and rooms 800 and 1200 give
                        // min(1600, min(1500, 1000)) = 1000. That length starts 500 before the
                        // clip start unless the limit's start is later.
                        if (!isAudio && previousItem != null)
                        {
                            long halfDuration     = Math.Min(previousItem.Duration / 2, source.Duration / 2);
                            long halfMaxDuration  = Math.Min(halfDuration, maxDuration);
                            duration      = Math.Min(2 * Math.Min(duration1, duration2), halfMaxDuration);
                            startTime     = Math.Max(maxStartTime, source.StartTime - duration / 2);
                        }
                        else
                        {
                            // Otherwise the smaller room and the cap decide the length, and the
                            // start again sits half the length before the clip start, no earlier
                            // than the limit's start.
                            duration  = Math.Min(Math.Min(duration1, duration2), maxDuration);
                            startTime = Math.Max(maxStartTime, source.StartTime - duration / 2);
                        }
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Null entries are added between the groups of actions.
        /// </summary>
        protected override void InitContextMenu()
        {
            MenuActions.Add(new MenuItemSource(ClipMenuStringSetTransition, TimelineCommands.SetTransitionForAllClipsCommand, false));
            MenuActions.Add(new MenuItemSource(SelleVan.NVResources.Strings.EditingUIClipMenuSetDuration, SetDurationCommand, false));
            MenuActions.Add(null);
            MenuActions.Add(new MenuItemSource(VisualItemViewModel.ClipMenuStringAddToFavorite, AddToFavoritesCommand, false));
            MenuActions.Add(null);
            MenuActions.Add(new MenuItemSource(VisualItemViewModel.ClipMenuStringDelete, TimelineCommands.DeleteItemsCommand, false));
        }

        #region DragAndDrop

        /// <summary>
        /// Only crossed transitions with a model react. With no move drag active, the cut UI
        /// switches between this clip and the previous clip depending on whether the pointer is
        /// over the part before the clip.
        /// </summary>
        void element_MouseMove(object sender, MouseEventArgs e)
        {
            if (DataModel != null && TransitionType == TransitionType.VTransitionTypeCrossed)
            {
                if (!_isDragging)
                {
                    if (IsMouseOverCrossed)
                    {
                        _isMovingCorssed = true;

                        ParentItem.ItemEventHelper.ClearCutUI();

                        if (ParentItem.PreviousItem != null)
                        {
                            ParentItem.PreviousItem.ItemEventHelper.UpdateCut();
                        }

                        // Marks the move handled only while the pointer is over that part.
                        e.Handled = true;
                    }
                    else if (_isMovingCorssed)
                    {
                        _isMovingCorssed = false;

                        if (ParentItem.PreviousItem != null)
                        {
                            ParentItem.PreviousItem.ItemEventHelper.ClearCutUI();
                        }
                    }
                }
                else
                {
                    long srcMinTime = 0;
                    long srcMaxTime = 0;

                    // Horizontal pointer distance from the drag start, rounded to the timeline's
                    // pixel grid.
                    double offset = e.GetPosition(_view).X - _startPoint.X;
                    offset = TimeLineConstant.GetRoundUIWidthFromUIWidth(Timeline.Zoom, offset);

                    double maxOffset;

                    // Moving right is capped by the room up to the limit's end and by
                    // -_originalOffset, so the transition's start cannot pass the parent clip's
                    // start. Example: a transition starting 200 before the clip gives
                    // -_originalOffset as the width of 200, and a rightward drag worth 300 is cut
                    // to 200.
                    if (offset > 0)
                    {
                        TransitionItem.QueryLimitedTime(ref srcMinTime, ref srcMaxTime, ParentItem.DataModel as SourceItem, TransitionType, false);

                        maxOffset = TimeLineConstant.ConvertTimeToUIWidth(Timeline.Zoom, srcMaxTime - StartTime - Duration);

                        offset = Math.Min(_originalOffset * -1, Math.Min(maxOffset, offset));
                    }
                    else
                    {
                        // Moving left is capped by the limit's start and by the point where the
                        // transition's end would reach the parent clip's start, so the transition
                        // keeps straddling the cut.
                        TransitionItem.QueryLimitedTime(ref srcMinTime, ref srcMaxTime, ParentItem.DataModel as SourceItem, TransitionType, true);

                        maxOffset = TimeLineConstant.ConvertTimeToUIWidth(Timeline.Zoom, srcMinTime - StartTime);
                        maxOffset = Math.Max(maxOffset, TimeLineConstant.ConvertTimeToUIWidth(Timeline.Zoom, ParentItem.StartTime - StartTime - Duration));

                        offset = Math.Max(maxOffset, offset);
                    }

                    // The preview is drawn in the parent clip's fade-in adorner, positioned
                    // relative to the clip along the bottom of its content at transition height.
                    // Left-button up reads its X back.
                    var trackTop = ParentItem.ActualContentHeight;

                    if (ParentItem.FadeInAdorner != null)
                    {
                        ParentItem.FadeInAdorner.Visibility = Visibility.Visible;
                        ParentItem.FadeInAdorner.Rect = new Rect(offset + _originalOffset, trackTop - TimeLineConstant.TRANSITION_HEIGHT, _view.ActualWidth, TimeLineConstant.TRANSITION_HEIGHT);
                    }
                }
            }
        }

        /// <summary>
        /// Releases the capture taken in OnDragBegin. A pending move is hidden and then committed
        /// from the preview's X inside a history unit, unless the license limitation value is zero
        /// or less.
        /// </summary>
        void element_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_view.IsMouseCaptured)
            {
                _view.ReleaseMouseCapture();
            }

            if (_isDragging)
            {
                ParentItem.FadeInAdorner.Visibility = Visibility.Collapsed;

                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.EditingTransitionCount) > 0)
                {
                    Timeline.UndoHistory.Start
                    (
                        "Undo_Unit_MoveTransition",
                        () =>
                        {
                            EditingViewSolution.OnTimelineChanged();
                        }
                    );

                    // Example: a parent start of 1000 and a preview X worth -150 give a new start
                    // of 850.
                    StartTime = ParentItem.StartTime + TimeLineConstant.ConvertUIWidthToTime(Timeline.Zoom, ParentItem.FadeInAdorner.Rect.X);

                    Timeline.UndoHistory.Commit();
                }

                _originalOffset = 0;
            }

            // Always clears the drag flag and handles the event, whether or not a move was
            // pending.
            _isDragging = false;

            e.Handled = true;
        }

        void element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With the cut tool over the part before the clip, the click cuts the previous clip.
            // Otherwise the select tool selects this transition.
            if (IsMouseOverCrossed && Timeline.SelectedTool == ToolButtonValue.ToolButtonValueCut)
            {
                ParentItem.PreviousItem.ItemEventHelper.DoCutting();
            }
            else
            {
                _isDragging = false;

                if (Timeline.SelectedTool == ToolButtonValue.ToolButtonValueSelect)
                {
                    Timeline.SetSelector(this);
                    e.Handled = true;
                }
            }
        }

        void element_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right press cancels any pending move and selects this item.
            _isDragging = false;
            Timeline.SetSelector(this);
        }

        void element_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clears the previous clip's cut UI when the cut tool leaves this view, unless the
            // pointer moved onto that clip.
            if (Timeline.SelectedTool == ToolButtonValue.ToolButtonValueCut &&
                ParentItem.PreviousItem != null && !ParentItem.PreviousItem.View.IsMouseOver)
            {
                ParentItem.PreviousItem.ItemEventHelper.ClearCutUI();
            }
        }

        /// <summary>
        /// Gets the drag adorner; a transition has none.
        /// </summary>
        public DragAdorner DragAdorner 
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the relative offset of mouse point.
        /// </summary>
        /// <param name="isVisible"></param>
        /// <returns></returns>
        public Point GetRelativeOffset(ref bool isVisible)
        {
            // Leaves isVisible unchanged.
            return new Point(0, 0);
        }

        /// <summary>
        /// Called when [drag begin].
        /// </summary>
        /// <param name="e">The <see cref="DragBeginEventArgs"/> instance containing the event data.</param>
        public void OnDragBegin(DragBeginEventArgs e)
        {
            // Only a crossed transition with a model and a loaded view starts a move. Capturing
            // the mouse keeps MouseMove and left-button-up events arriving here until the capture
            // is released.
            if (DataModel != null && _view != null && TransitionType == TransitionType.VTransitionTypeCrossed)
            {
                _isDragging = true;
                _startPoint = e.StartPoint;
                // This transition's start relative to the parent clip, in pixels, which MouseMove
                // uses as the preview origin and for clamping.
                _originalOffset = TimeLineConstant.ConvertTimeToUIWidth(Timeline.Zoom, StartTime - ParentItem.StartTime);
                _view.CaptureMouse();
            }
        }

        /// <summary>
        /// Called when [give feedback].
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.GiveFeedbackEventArgs"/> instance containing the event data.</param>
        public void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
        }
        #endregion
    }
}
