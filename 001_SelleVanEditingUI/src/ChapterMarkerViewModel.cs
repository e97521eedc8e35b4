/*
 * View-model for one chapter marker on the time bar, mirroring the Chapter model's property
 * changes and letting the user drag the marker or rename it in place. OnLoaded finds the marker
 * panel, time bar and content container and wires mouse and editor events, and OnUnLoaded removes
 * them. A drag opens an undo step on mouse down. A 15 ms DispatcherTimer then moves the marker
 * while the button stays pressed, snapping to magnetic objects and the current time, and the undo
 * step commits on mouse up. As a magnetic object itself, the marker offers its position as a snap
 * target and draws an arrow adorner when snapped to.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Input;
using SelleVan.Common;
using SelleVan.Editing;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;

namespace SelleVan.EditingUI
{
    public class ChapterMarkerViewModel : TreeViewItemViewModel, IMagneticObject<long>
    {
        #region Members
        private readonly Chapter model;
        private ScrollViewer timeBar;
        private FrameworkElement timeBarContentContainer;
        private System.Windows.Controls.Panel chapterMarker;
        private Adorner magnetAdorner;

        /// <summary>
        /// Created on the first drag and reused afterwards; its Tick, not MouseMove, drives marker
        /// movement.
        /// </summary>
        private DispatcherTimer chapterMoveTimer;

        /// <summary>
        /// mouseDragDelta is the offset between the press point and the marker's own x, kept so the
        /// marker does not jump under the cursor. dragStartX is the press x, used to skip ticks
        /// while the cursor has not left it.
        /// </summary>
        private double mouseDragDelta = 0;
        private double dragStartX = 0;

        /// <summary>
        /// Set by a right-button release in the editor, so the focus loss caused by opening its
        /// context menu is ignored once instead of ending the edit.
        /// </summary>
        private bool editorContextMenuOpening;

        #region properties
        public string Name
        {
            get
            {
                return model.Name;
            }
            set
            {
                model.Name = value;
            }
        }
        public long Position
        {
            get
            {
                return model.Position;
            }
            set
            {
                model.Position = value;
            }
        }
        public bool IsEnabled
        {
            get
            {
                return model.IsEnabled;
            }
        }
        public TimelineViewModel Timeline
        {
            get
            {
                return EditingViewSolution.EditViewModel.CurrentTimeline;
            }
        }

        #endregion

        /// <summary>
        /// Magnetic objects whose arrow was shown during a drag; each tick and the mouse up hide
        /// every one listed.
        /// </summary>
        private System.Collections.Generic.List<IMagneticObject<long>> magneticObjList = new List<IMagneticObject<long>>();
        /// <summary>
        /// False after Escape, so the next editor focus loss closes the editor without saving; it
        /// is reset to true afterwards.
        /// </summary>
        private bool shouldLostFocusSave = true;

        #endregion

        #region Constructor
        public ChapterMarkerViewModel(Chapter chapter, TimelineViewModel timelineVM) :
            base(timelineVM)
        {
            model = chapter;
            // Re-raising the model's PropertyChanged under the same name keeps bindings to Name
            // and Position current; Dispose detaches this handler.
            model.PropertyChanged += new PropertyChangedEventHandler(chapter_PropertyChanged);
        }
        private void chapter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(e.PropertyName);
        }

        #endregion

        #region Commands
        public ICommand LoadedCommand
        {
            get
            {
                // A new command is built on each get.
                return new DelegateCommand<object>(OnLoaded);
            }

        }

        public ICommand UnLoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnUnLoaded);
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                model.PropertyChanged -= new PropertyChangedEventHandler(chapter_PropertyChanged);
            }

            base.Dispose(disposing);
        }

        #region Magnet Implementation

        public List<long> GetMagnetPosList()
        {
            List<long> list = new List<long>();
            // A disabled chapter offers no snap position, so the list comes back empty.
            if (this.IsEnabled)
            {
                list.Add(this.Position);
            }
            return list;
        }

        public void ShowMagnetIndicator(long magnetedPos, TimelineMagnetAction action)
        {
            // -1 means nothing was snapped. The arrow is drawn only when the snapped time is this
            // chapter's own. Any earlier adorner is removed first, so at most one is shown, and
            // the new one is placed at the time's width at the parent timeline's zoom.
            if (magnetedPos == -1)
            {
                return;
            }
            if (magnetedPos == this.Position)
            {
                if (this.timeBarContentContainer != null)
                {
                    AdornerLayer uiAdornerLayer = AdornerLayer.GetAdornerLayer(timeBarContentContainer);
                    if (uiAdornerLayer != null)
                    {
                        if (this.magnetAdorner != null)
                        {
                            uiAdornerLayer.Remove(magnetAdorner);
                            this.magnetAdorner = null;
                        }
                        this.magnetAdorner = new MagnetUpArrowAdorner(timeBarContentContainer, TimeLineConstant.ConvertTimeToUIWidth(((TimelineViewModel)Parent).Zoom, magnetedPos), 22);
                        uiAdornerLayer.Add(magnetAdorner);
                        IsShowMagnetIndicator = true;
                    }
                }
            }
        }
        public void HideMagnetIndicator(TimelineMagnetAction action)
        {
            if (this.timeBarContentContainer != null)
            {
                AdornerLayer uiAdornerLayer = AdornerLayer.GetAdornerLayer(timeBarContentContainer);
                if (uiAdornerLayer != null)
                {
                    if (this.magnetAdorner != null)
                    {
                        uiAdornerLayer.Remove(magnetAdorner);
                        this.magnetAdorner = null;
                    }
                }
            }
        }

        public bool IsShowMagnetIndicator
        {
            get;
            set;
        }

        #endregion

        #region InformationHandle
        private void OnLoaded(object sender)
        {
            chapterMarker = sender as System.Windows.Controls.Panel;
            this.timeBar = FrameworkElementExtension.FindParentFromName("TimeBarContainer", chapterMarker) as System.Windows.Controls.ScrollViewer;
            this.timeBarContentContainer = FrameworkElementExtension.FindParentFromName("TimeBarContentContainer", chapterMarker);
            var temp = chapterMarker.FindChildByName("MarkerName");
            var tempEditor = chapterMarker.FindChildByName("MarkerNameEditor");
            TextBlock markerName = temp as System.Windows.Controls.TextBlock;
            TextBox markerNameEditor = tempEditor as System.Windows.Controls.TextBox;

            // Without both the name TextBlock and its editor TextBox, no handlers are wired.
            if (markerName == null || markerNameEditor == null)
                return;

            chapterMarker.MouseLeftButtonDown += new MouseButtonEventHandler(markerContainer_MouseLeftButtonDown);
            chapterMarker.MouseLeftButtonUp += new MouseButtonEventHandler(markerContainer_MouseLeftButtonUp);


            markerName.MouseLeftButtonDown += new MouseButtonEventHandler(markerName_MouseLeftButtonDown);
            markerNameEditor.KeyDown += new KeyEventHandler(markerNameEditor_KeyDown);
            // The editor's LostFocus and LostKeyboardFocus both go to the same handler. Its
            // visibility check lets only the first of the pair act, because that first call
            // collapses the editor.
            markerNameEditor.LostFocus += markerNameEditor_LostFocus;
            markerNameEditor.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(markerNameEditor_LostFocus);
            markerNameEditor.MouseRightButtonUp += new MouseButtonEventHandler(markerNameEditor_MouseRightButtonUp);
        }

        void markerNameEditor_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            editorContextMenuOpening = true;
        }

        void markerNameEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            // Order matters here. The context-menu flag is consumed first, then the editor is
            // hidden before the save decision, so even a discarded edit closes it.
            if (editorContextMenuOpening)
            {
                editorContextMenuOpening = false;
                return;
            }

            TextBox markerNameEditor = sender as TextBox;
            if (markerNameEditor.Visibility == System.Windows.Visibility.Visible)
            {
                //Hide the TextBox first
                ChangeChapterMarkerStatus(false);
                if (!shouldLostFocusSave)
                {
                    shouldLostFocusSave = true;
                    return;
                }
                // A changed, non-blank name is trimmed and written inside a named undo step on the
                // parent timeline. For example, "  Intro " saves "Intro", while "   " leaves the
                // name as it was.
                if (markerNameEditor.Text != null &&
                    ((ChapterMarkerViewModel)markerNameEditor.DataContext).Name != markerNameEditor.Text)
                {
                    string name = markerNameEditor.Text.Trim();
                    if (!string.IsNullOrEmpty(name))
                    {
                        TimelineViewModel timelineVM = this.FindParent<TimelineViewModel>();
                        timelineVM.UndoHistory.Start("Name");
                        ((ChapterMarkerViewModel)markerNameEditor.DataContext).Name = name;
                        timelineVM.UndoHistory.Commit();
                    }
                }
                shouldLostFocusSave = true;
            }
        }

        private void OnUnLoaded(object sender)
        {
            // Looks up the same children as OnLoaded; the new delegates compare equal to the ones
            // added, so each removal matches.
            chapterMarker = sender as System.Windows.Controls.Panel;
            var temp = chapterMarker.FindChildByName("MarkerName");
            var tempEditor = chapterMarker.FindChildByName("MarkerNameEditor");
            TextBlock markerName = temp as System.Windows.Controls.TextBlock;

            TextBox markerNameEditor = tempEditor as System.Windows.Controls.TextBox;
            if (markerName == null || markerNameEditor == null)
                return;
            chapterMarker.MouseLeftButtonDown -= new MouseButtonEventHandler(markerContainer_MouseLeftButtonDown);
            chapterMarker.MouseLeftButtonUp -= new MouseButtonEventHandler(markerContainer_MouseLeftButtonUp);


            markerName.MouseLeftButtonDown -= new MouseButtonEventHandler(markerName_MouseLeftButtonDown);
            markerNameEditor.KeyDown -= new KeyEventHandler(markerNameEditor_KeyDown);
            markerNameEditor.LostFocus -= markerNameEditor_LostFocus;
            markerNameEditor.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(markerNameEditor_LostFocus);
            markerNameEditor.MouseRightButtonUp -= new MouseButtonEventHandler(markerNameEditor_MouseRightButtonUp);
        }

        private void markerContainer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the drag: releases capture, stops the timer, hides snap arrows and commits the
            // undo step opened on mouse down.
            Mouse.Capture(null);
            if (this.chapterMoveTimer != null)
                this.chapterMoveTimer.Stop();

            if (magneticObjList != null)
            {
                foreach (var mag in magneticObjList)
                {
                    mag.HideMagnetIndicator(TimelineMagnetAction.Normal);
                }
            }
            e.Handled = true;
            this.FindParent<TimelineViewModel>().UndoHistory.Commit();
        }

        private void markerContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var temp = ((StackPanel)sender).FindName("MarkerName");

            // Only a single click starts a drag; the name's own handler takes double clicks.
            if (e.ClickCount != 1)
                return;

            TimelineViewModel timelineVM = this.FindParent<TimelineViewModel>();
            FrameworkElement contentContainer = (timeBar.FindName("TimeBarContentContainer") as FrameworkElement);

            dragStartX = e.GetPosition(contentContainer).X;
            // Example: if the marker's position maps to x=200 and the press lands at x=206,
            // mouseDragDelta is 6, so the marker keeps its 6-pixel offset under the cursor.
            mouseDragDelta = dragStartX - TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, this.Position);

            // Capturing the panel routes the later mouse up to it even if the cursor leaves the
            // marker.
            Mouse.Capture(sender as IInputElement);

            if (this.chapterMoveTimer == null)
            {
                this.chapterMoveTimer = new DispatcherTimer();
                this.chapterMoveTimer.Interval = TimeSpan.FromMilliseconds(15);
                this.chapterMoveTimer.Tick += new EventHandler(chapterMoveTimer_Tick);
            }

            this.chapterMoveTimer.Start();
            e.Handled = true;

            timelineVM.UndoHistory.Start("Position");
        }

        private void chapterMoveTimer_Tick(object sender, EventArgs e)
        {
            // Each tick first hides the previous tick's snap arrows. The drag ends here if the
            // button is no longer pressed.
            if (magneticObjList != null)
            {
                foreach (var mag in magneticObjList)
                {
                    mag.HideMagnetIndicator(TimelineMagnetAction.Normal);
                }
            }
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Mouse.Capture(null);
                if (this.chapterMoveTimer != null)
                {
                    this.chapterMoveTimer.Stop();
                }

                return;
            }

            TimelineViewModel timelineVM = this.FindParent<TimelineViewModel>();

            Grid contentContainer = (timeBar.FindName("TimeBarContentContainer") as System.Windows.Controls.Grid);

            if (contentContainer == null)
                return;

            if (!this.chapterMarker.IsMouseCaptured)
                return;

            double curX = Mouse.GetPosition(contentContainer).X;

            // Skips the tick while the cursor is still at the press x, as before the first
            // movement.
            if (DoubleUtilities.AreClose(this.dragStartX, curX))
                return;

            double contentContainerUIWidth = contentContainer.ActualWidth;

            System.Collections.Generic.List<IMagneticObject<long>> magnetTargets;
            long newMagnPos = this.GetChapterMarkerMagnetPos(curX - mouseDragDelta, out magnetTargets);
            double newUIX = 0;

            // The snapped time's x is used only when magnet mode is on and a target was found;
            // otherwise the cursor x minus the press offset is used.
            if (timelineVM.IsMagnetSelected && newMagnPos != -1)
            {
                newUIX = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, newMagnPos);
            }
            else
            {
                newUIX = curX - this.mouseDragDelta;
            }
            // Clamp: with a content width of 800, an x of -15 becomes 0 and 820 becomes 800. The
            // result is then rounded at the current zoom, and the timeline scrolls to follow it.
            if (newUIX < 0) newUIX = 0;
            else if (newUIX > contentContainerUIWidth) newUIX = contentContainerUIWidth;

            double newUIRoundX = TimeLineConstant.GetRoundUIWidthFromUIWidth(timelineVM.Zoom, newUIX);
            timelineVM.TimelineEventHelper.ScrollTimelineHorizontal(newUIRoundX);

            // The model's TryNewPosition gives the time it accepts. That accepted time, not the
            // requested one, is stored and compared with the snap time, so arrows appear only when
            // the snap was actually taken.
            var position = this.model.TryNewPosition(TimeLineConstant.ConvertUIWidthToTime(timelineVM.Zoom, newUIRoundX));

            if (timelineVM.IsMagnetSelected && newMagnPos != -1)
            {
                if (position == newMagnPos && magnetTargets != null)
                {
                    foreach (var mag in magnetTargets)
                    {
                        mag.ShowMagnetIndicator(newMagnPos, TimelineMagnetAction.Normal);
                        magneticObjList.Add(mag);
                    }

                }
            }

            if (position != this.Position)
            {
                // The new position is written through the panel's DataContext view-model.
                var chap = this.chapterMarker.DataContext as ChapterMarkerViewModel;
                chap.Position = position;
            }

            // Hands the timer to the timeline helper, which may change its interval between ticks.
            timelineVM.TimelineEventHelper.SelectTimerInterval(this.chapterMoveTimer);
        }

        private void markerName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click on the name enters edit mode; marking it handled stops it from
            // bubbling to the marker container.
            if (e.ClickCount != 2) return;

            this.ChangeChapterMarkerStatus(true);
            e.Handled = true;
        }

        private void markerNameEditor_KeyDown(object sender, KeyEventArgs e)
        {
            // Return and Escape both move focus away. The focus loss that follows saves or
            // discards according to shouldLostFocusSave.
            switch (e.Key)
            {
                case Key.Return:
                    this.shouldLostFocusSave = true;
                    ReleaseFocus();
                    break;
                case Key.Escape:
                    this.shouldLostFocusSave = false;
                    ReleaseFocus();
                    break;
            }
        }

        internal void ChangeChapterMarkerStatus(bool changeToEdit)
        {
            // Does nothing for a disabled chapter, or if the name parts or the item container
            // cannot be found.
            if (!this.IsEnabled) return;

            TextBlock markerName = chapterMarker.FindName("MarkerName") as TextBlock;
            TextBox markerNameEditor = chapterMarker.FindName("MarkerNameEditor") as TextBox;

            if (markerName == null || markerNameEditor == null) return;

            UIElement markerContainer = (timeBar.FindName("ChapterMarkerContainer") as ItemsControl)
                .ItemContainerGenerator.ContainerFromItem(this) as UIElement;

            if (markerContainer == null) return;

            // Edit mode swaps the TextBlock for the TextBox and fills it with the current name. It
            // raises the container to the top z-order so neighbouring markers do not cover the
            // editor, then focuses it and selects all text. Leaving edit mode reverses the swap
            // and resets the z-order to 0.
            if (changeToEdit)
            {
                markerName.Visibility = Visibility.Collapsed;
                markerNameEditor.Visibility = Visibility.Visible;
                markerNameEditor.Text = ((ChapterMarkerViewModel)(markerNameEditor.DataContext)).Name;
                System.Windows.Controls.Panel.SetZIndex(markerContainer, Int32.MaxValue);

                markerNameEditor.Focus();
                markerNameEditor.SelectAll();
            }
            else
            {
                markerName.Visibility = Visibility.Visible;
                markerNameEditor.Visibility = Visibility.Collapsed;
                System.Windows.Controls.Panel.SetZIndex(markerContainer, 0);
            }
        }

        private void ReleaseFocus()
        {
            // Moving focus to the previous element makes the editor lose focus, which runs the
            // save logic.
            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Previous);
            UIElement focusElement = Keyboard.FocusedElement as UIElement;
            if (focusElement != null)
            {
                focusElement.MoveFocus(request);
            }
        }
        #endregion

        #region Magnet helpers

        /// <summary>
        /// Picks the snap time for an x: first the nearest magnetic object from MagnetHelper (-1 if
        /// none). The timeline's current time wins if it is within SNAP_DISTANCE and strictly
        /// closer, or is added as an extra target on an exact tie at the same time. Example: input
        /// x 100, current time at x 103 and an object at x 108, with the current time in range.
        /// Since 3 &lt; 8, the current time is returned, and the timeline is the only target.
        /// </summary>
        private long GetChapterMarkerMagnetPos(double inputPos, out List<IMagneticObject<long>> magnetTargets)
        {
            TimelineViewModel p = (TimelineViewModel)this.Parent;
            var magneticObjects = MagnetHelper.GetMagneticObjectsOnTimeline();

            long result = MagnetHelper.SelectMagnetTargets(inputPos, magneticObjects, out magnetTargets);

            double distanceToCurrent = Math.Abs(TimeLineConstant.ConvertTimeToUIWidth(p.Zoom, p.CurrentTime) - inputPos);

            if (distanceToCurrent <= TimeLineConstant.SNAP_DISTANCE)
            {
                //Current time is the highest priority
                if (result == -1)
                {
                    result = p.CurrentTime;
                    magnetTargets = new List<IMagneticObject<long>>() { p };
                }
                else
                {
                    double distanceToResult = Math.Abs(TimeLineConstant.ConvertTimeToUIWidth(p.Zoom, result) - inputPos);
                    if (distanceToCurrent < distanceToResult)
                    {
                        result = p.CurrentTime;
                        magnetTargets = new List<IMagneticObject<long>>() { p };
                    }
                    else if (distanceToCurrent == distanceToResult && p.CurrentTime == result)
                    {
                        magnetTargets.Add(p);
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
