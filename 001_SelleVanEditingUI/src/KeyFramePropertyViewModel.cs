/*
 * Wraps one KeyFrame model as a timeline tree node that takes part in magnetic snapping by time.
 * The constructor relays model property changes to the view, and Dispose removes that
 * subscription. The model stores positions relative to the owning effect item; TimelinePosition
 * adds that item's StartTime, so snapping, the magnet arrow and double-click seeking all work in
 * absolute timeline time. The thumb's Loaded command must run before any magnet arrow can appear,
 * because it supplies KeyframeUI, whose "EffectItemGrid" ancestor hosts the arrow adorner.
 */
using System.Collections.Generic;

using SelleVan.Common;
using System.Windows.Input;
using SelleVan.Editing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Class KeyFrame Property View Model
    /// </summary>
    public class KeyFramePropertyViewModel : TreeViewItemViewModel, IMagneticObject<long>
    {
        #region member variables

        /// <summary>
        /// The wrapped keyframe, fixed at construction; every position, selection and sticky read
        /// goes through it.
        /// </summary>
        private readonly KeyFrame _model;

        /// <summary>
        /// The magnet arrow currently in the adorner layer, or null; it is kept so a later show or
        /// hide can remove it before another is added.
        /// </summary>
        protected Adorner magnetAdorner;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public KeyFramePropertyViewModel(KeyFrame keyframe, EffectItemViewModel parent)
            : base(parent)
        {
            // Capture is off by default, so the Loaded handler grabs the mouse only if a caller
            // sets IsNeedCapture before the thumb loads.
            IsNeedCapture = false;
            _model = keyframe;
            // Paired with the unsubscribe in Dispose.
            _model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_model_PropertyChanged);
        }

        void _model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Re-raises under the same name, so bindings to same-named properties here, such as
            // Position or IsSelected, refresh when the model changes.
            this.OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Gets show keyframe ui.
        /// </summary>
        /// <value>
        /// The key frame thumb loaded.
        /// </value>
        public ICommand IKeyFrameThumbLoaded
        {
            get
            {
                // A new command is built on each read; its parameter is expected to be the thumb
                // element that just loaded.
                return new DelegateCommand<object>(OnKeyFrameThumbLoaded);
            }
        }

        /// <summary>
        /// Gets uninit keyframeui.
        /// </summary>
        /// <value>
        /// The ikey frame thumb un loaded.
        /// </value>
        public ICommand IKeyFrameThumbUnLoaded
        {
            get
            {
                // Counterpart of the Loaded command; its parameter is the thumb element being
                // unloaded.
                return new DelegateCommand<object>(OnKeyFrameThumbUnLoaded);
            }
        }

        public ICommand IDoubleClickCommand
        {
            get
            {
                // A new command instance is returned on every read.
                return new DoubleClickCommand(this);
            }
        }
        /// <summary>
        /// Routes a double-click on the thumb to OnDoubleClick; CanExecuteExternal returns true, so
        /// this class never disables it.
        /// </summary>
        class DoubleClickCommand : ViewModelCommandBase<KeyFramePropertyViewModel>
        {
            public DoubleClickCommand(KeyFramePropertyViewModel viewModel)
                : base(viewModel, true)
            {
            }

            public override bool CanExecuteExternal(object parameter)
            {
                return true;
            }

            public override void Execute(object parameter)
            {
                viewModel.OnDoubleClick();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is need capture.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is need capture; otherwise, <c>false</c>.
        /// </value>
        public bool IsNeedCapture { get; set; }
        /// <summary>
        /// Gets or sets the keyframe UI.
        /// </summary>
        /// <value>
        /// The keyframe UI.
        /// </value>
        public virtual FrameworkElement KeyframeUI { get; set; }

        #region interface IMagneticObject Members
        /// <summary>
        /// The getter is relative to the effect item's start. The setter does not write the model
        /// directly; it asks the parent effect item's KeyFrameSet to move the keyframe, so it needs
        /// an EffectItemViewModel ancestor whose DataModel is an EffectItem.
        /// </summary>
        public long Position
        {
            get
            {
                return _model.Position;
            }
            set
            {
                var effectItem = FindParent<EffectItemViewModel>().DataModel as EffectItem;
                effectItem.KeyFrameSet.ChangeKeyFramePosition(_model, value);
            }
        }

        public bool IsEnable
        {
            get
            {
                return DataModel.IsEnable;
            }
        }

        public bool IsSticky
        {
            get
            {
                return DataModel.IsSticky;
            }
        }

        public bool IsStartSticky
        {
            get
            {
                // Start-sticky means sticky and sitting exactly at offset 0, the effect item's
                // start.
                return DataModel.IsSticky && DataModel.Position == 0;
            }
        }

        public bool IsEndSticky
        {
            get
            {
                // Any positive offset counts as end-sticky, so a sticky keyframe with a
                // non-negative position is exactly one of start- or end-sticky.
                return DataModel.IsSticky && DataModel.Position > 0L;
            }
        }

        /// <summary>
        /// Gets the timeline position.
        /// </summary>
        /// <value>
        /// The timeline position.
        /// </value>
        public long TimelinePosition
        {
            get
            {
                var effectItem = FindParent<EffectItemViewModel>();
                // Without a parent effect item the relative position is returned unchanged;
                // otherwise, for example, StartTime 1000 and Position 250 give 1250.
                if (effectItem == null)
                {
                    return Position;
                }
                return effectItem.StartTime + Position;
            }
        }

        /// <summary>
        /// Indicating whether this keyframe is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _model.IsSelected;
            }
            set
            {
                // Changing selection can change whether cut, copy, paste and delete apply, so
                // those commands are told to re-query CanExecute.
                _model.IsSelected = value;

                //[SPEC]Update command availability
                TimelineCommands.CutItemsCommand.RaiseCanExecuteChanged();
                TimelineCommands.CopyItemsCommand.RaiseCanExecuteChanged();
                TimelineCommands.PasteItemsCommand.RaiseCanExecuteChanged();
                TimelineCommands.DeleteItemsCommand.RaiseCanExecuteChanged();
            }
        }

        public KeyFrame DataModel
        {
            get
            {
                return _model;
            }
        }

        public TimelineViewModel Timeline
        {
            get
            {
                // Null when the node is not under a timeline.
                return FindParent<TimelineViewModel>();
            }
        }
        #endregion
        /// <summary>Dispose Method</summary>
        /// <param name="disposing">Dispose Module</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Delegates on the same target and method compare equal, so this new handler
                // instance removes the one added in the constructor.
                _model.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_model_PropertyChanged);
            }
            base.Dispose(disposing);

        }

        /// <summary>
        /// get magnet pos list
        /// </summary>
        /// <returns></returns>
        public virtual List<long> GetMagnetPosList()
        {
            // An empty list means this keyframe offers no snap point.
            var magnetlist = new List<long>();
            var effectItem = FindParent<EffectItemViewModel>();
            var track = FindParent<TrackViewModel>();
            long timePos = TimelinePosition;
            // A point is offered only if the effect item allows keyframes, a track ancestor
            // exists, and the absolute position lies inside the effect item with both ends
            // included; for example, StartTime 1000 and Duration 500 accept 1000 through 1500.
            if (effectItem != null && effectItem.IsKeyFrameEnable && track != null
                && timePos >= effectItem.StartTime && timePos <= effectItem.StartTime + effectItem.Duration)
            {
                // For an unselected, non-master effect item that has a parent, the point must also
                // fall inside the parent source item's range, or the empty list is returned early.
                if (!effectItem.IsSelected && !effectItem.IsMasterEffectItem && effectItem.Parent != null)
                {
                    var sourceItem = effectItem.Parent as SourceItemViewModel;
                    if (timePos < sourceItem.StartTime || timePos > sourceItem.StartTime + sourceItem.Duration)
                    {
                        return magnetlist;
                    }
                }

                // A rubber-banding keyframe snaps when its rubber-band view is shown, or else when
                // the track is expanded, and offers nothing without a RubberBandingViewModel
                // ancestor; any other keyframe needs only an expanded track.
                if (this is RubberBandingPropertyViewModel)
                {
                    var rubberBand = FindParent<RubberBandingViewModel>();

                    if (rubberBand != null)
                    {
                        if (rubberBand.IsRubberBandingView)
                        {
                            magnetlist.Add(timePos);
                        }
                        else if (track.IsExpanded)
                        {
                            magnetlist.Add(timePos);
                        }
                    }
                }
                else if (track.IsExpanded)
                {
                    magnetlist.Add(timePos);
                }
            }

            return magnetlist;
        }
        #region Magnet Arrow Indicator

        /// <summary>
        /// Shows the magnet indicator.
        /// </summary>
        /// <param name="magnetedPos">The magnetedPulse.</param>
        /// <param name="action">The action.</param>
        public virtual void ShowMagnetIndicator(long magnetedPos, TimelineMagnetAction action)
        {
            // -1 stands for no snap position, so nothing is drawn.
            if (magnetedPos == -1L)
            {
                return;
            }

            // Only the keyframe whose absolute position equals the snapped position draws the
            // arrow, and only while its thumb is loaded.
            if (magnetedPos == TimelinePosition && KeyframeUI != null)
            {
                var keyframeGrid = KeyframeUI.FindParentByName("EffectItemGrid") as FrameworkElement;
                if (keyframeGrid != null)
                {
                    var adornerLayer = AdornerLayer.GetAdornerLayer(keyframeGrid);
                    if (adornerLayer != null)
                    {
                        // The previous arrow is removed first, so this object never has more than
                        // one in the layer.
                        if (magnetAdorner != null)
                        {
                            adornerLayer.Remove(magnetAdorner);
                            magnetAdorner = null;
                        }

                        var effectItem = FindParent<EffectItemViewModel>();
                        var dis = effectItem.StartTime;

                        // The grid spans the effect item, so the arrow's x is the snapped time
                        // relative to the item start, converted at the current zoom; for example,
                        // magnetedPos 1250 and StartTime 1000 place it at the width of 250 time
                        // units.
                        magnetAdorner = new MagnetDownArrowAdorner(keyframeGrid, TimeLineConstant.ConvertTimeToUIWidth(FindParent<TimelineViewModel>().Zoom, magnetedPos - dis), 22);
                        adornerLayer.Add(magnetAdorner);
                        // The flag is set here; HideMagnetIndicator does not reset it.
                        IsShowMagnetIndicator = true;
                    }
                }

            }
        }

        /// <summary>
        /// Hides the magnet indicator.
        /// </summary>
        /// <param name="action">The action.</param>
        public virtual void HideMagnetIndicator(TimelineMagnetAction action)
        {
            // Uses the same grid lookup as ShowMagnetIndicator, so nothing is removed while the
            // thumb is unloaded and KeyframeUI is null.
            if (KeyframeUI != null)
            {
                var keyframeGrid = KeyframeUI.FindParentByName("EffectItemGrid") as FrameworkElement;
                if (keyframeGrid != null)
                {
                    var adornerLayer = AdornerLayer.GetAdornerLayer(keyframeGrid);
                    if (adornerLayer != null)
                    {
                        if (magnetAdorner != null)
                        {
                            adornerLayer.Remove(magnetAdorner);
                            magnetAdorner = null;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is magnetized.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is magnetized; otherwise, <c>false</c>.
        /// </value>
        public bool IsShowMagnetIndicator { get; set; }

        /// <summary>
        /// Records the loaded element as KeyframeUI, hooks its context menu, and captures the mouse
        /// if requested.
        /// </summary>
        private void OnKeyFrameThumbLoaded(object sender)
        {
            FrameworkElement sd = sender as FrameworkElement;
            if (sd != null)
            {
                KeyframeUI = sd;

                if (sd.ContextMenu != null)
                {
                    // Paired with the unsubscribe in OnKeyFrameThumbUnLoaded.
                    sd.ContextMenu.Opened += ContextMenu_Opened;
                }
                if (IsNeedCapture)
                {
                    sd.CaptureMouse();
                }
            }
        }

        private void OnKeyFrameThumbUnLoaded(object sender)
        {
            var sd = sender as FrameworkElement;
            if (sd != null)
            {
                if (sd.ContextMenu != null)
                {
                    sd.ContextMenu.Opened -= ContextMenu_Opened;
                }
            }
            // Cleared even when the sender is not a FrameworkElement, so showing and hiding the
            // arrow do nothing until the thumb loads again; the arrow reference is also dropped.
            KeyframeUI = null;
            if (magnetAdorner != null)
            {
                magnetAdorner = null;
            }
        }

        private void OnDoubleClick()
        {
            var effectItem = FindParent<EffectItemViewModel>();

            // Seeks the timeline to the keyframe's absolute time; this needs an effect item
            // ancestor.
            effectItem.Timeline.SetCurrentTime(effectItem.StartTime + Position);
        }

        /// <summary>
        /// When the menu opens, each top-level item whose command is a CompositeCommand re-queries
        /// CanExecute, so enabled states match the current selection; submenus and other command
        /// types are not touched.
        /// </summary>
        protected virtual void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var cm = sender as System.Windows.Controls.ContextMenu;
            if (cm != null)
            {
                foreach (var item in cm.Items)
                {
                    var menuitem = item as System.Windows.Controls.MenuItem;
                    if (menuitem != null)
                    {
                        if (menuitem.Command != null)
                        {
                            var cc = menuitem.Command as CompositeCommand;
                            if (cc != null)
                                cc.RaiseCanExecuteChanged();
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Removes every adorner attached to the given element from that element's adorner layer.
        /// </summary>
        private void CleanAdorners(UIElement adorneredElement)
        {
            var adornerLayer = AdornerLayer.GetAdornerLayer(adorneredElement);
            var adorners = adornerLayer.GetAdorners(adorneredElement);
            if (adorners != null && adorners.Length != 0)
            {
                foreach (var adorner in adorners)
                {
                    adornerLayer.Remove(adorner);
                }
            }
        }

        #region private class PointConnectionAdorner

        /// <summary>
        /// Draws a small diamond, a 6.2-unit square rotated 45 degrees, with a semi-transparent
        /// green fill and a yellow outline near the given point; ClipToBounds keeps it inside the
        /// adorned element.
        /// </summary>
        class PointConnectionAdorner : Adorner
        {
            private Point ePoint;

            public PointConnectionAdorner(UIElement adorneredElement,Point point) : base(adorneredElement)
            {
                ePoint = point;
                this.ClipToBounds = true;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                SolidColorBrush b = new SolidColorBrush(Colors.Green);
                b.Opacity = .2;

                Pen thepen = new Pen(new SolidColorBrush(Colors.Yellow), 1.5);
                // The rotation is pushed and never popped, so it applies to everything drawn later
                // in this render pass.
                drawingContext.PushTransform(new RotateTransform(45,ePoint.X+3.1,ePoint.Y+3.1));
                drawingContext.DrawRectangle(b, thepen, new Rect(ePoint.X - 3, ePoint.Y - 1.8, 6.2, 6.2));
            }
        }
        #endregion
    }
}
