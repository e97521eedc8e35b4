/*
 * Backs the modeless dialog that edits one timeline transition's duration. Open creates or reuses
 * a single static dialog, and its view model follows selection changes and the item's own
 * notifications to keep Minimum, Maximum and Duration current. Duration changes from the binding
 * go to the item inside an undo unit and move the playhead, while refreshes from the item set the
 * field directly and write nothing back. The Closed handler detaches the view model from the event
 * and the item.
 */
using System;
using System.Dynamic;
using System.Windows;
using System.Windows.Input;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;

namespace SelleVan.EditingUI
{
    public class SetTransDurationViewModel : ViewModelBase
    {
        #region private filed

        private long _duration;
        private long _minValue;
        private long _maxValue;

        /// <summary>
        /// Transition being edited; null before SetTransItem runs and after the dialog closes.
        /// </summary>
        private TransitionItem _item;
        /// <summary>
        /// The one dialog shared by all calls; a window the user closed can stay here until the
        /// next Open replaces it.
        /// </summary>
        private static SetTransDurationDlg _dialog;
        #endregion

        #region constructor

        public SetTransDurationViewModel()
        {
            ShouldKeepTransItemDuration = false;
        }
        #endregion

        #region platform property

        /// <summary>
        /// Reads the project's frame rate; the setter discards its value and only raises a
        /// notification so bindings read it again.
        /// </summary>
        public double FrameRate
        {
            get
            {
                return EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
            }
            set
            {
                OnPropertyChanged("FrameRate");
            }
        }

        /// <summary>
        /// While true, OnDurationChanged ignores Duration writes, so a change arriving during a
        /// range refresh is not pushed to the item.
        /// </summary>
        public bool ShouldKeepTransItemDuration { get; set; }
        #endregion

        #region binding property
        public long Duration
        {
            get { return _duration; }
            set 
            {
                // Only a real change reaches OnDurationChanged, so setting the same value records
                // no undo step.
                if (_duration != value)
                {
                    _duration = value;
                    OnDurationChanged();
                    OnPropertyChanged("Duration");
                }
            }
        }

        public long Minimum
        {
            get { return _minValue; }
            set
            {
                if (_minValue != value)
                {
                    _minValue = value;
                    OnPropertyChanged("Minimum");
                }
            }
        }

        public long Maximum
        {
            get { return _maxValue; }
            set 
            {
                if (_maxValue != value)
                {
                    _maxValue = value;
                    OnPropertyChanged("Maximum");
                }
            }
        }
        #endregion

        #region method
        public static void Open(TransitionItem item)
        {
            SetTransDurationViewModel viewModel = null;

            // Dialog_Closed does not clear _dialog, so a closed window is recognised here by being
            // unloaded or hidden, then replaced.
            if (_dialog != null)
            {
                if (!_dialog.IsLoaded || !_dialog.IsVisible)
                {
                    _dialog = null;
                }
            }

            if (_dialog == null)
            {
                // Asks other modeless dialogs to close before a new one opens; reusing the
                // existing dialog skips this.
                AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);

                _dialog = new SetTransDurationDlg();

                viewModel = new SetTransDurationViewModel();

                _dialog.DataContext = viewModel;
                _dialog.Closed += Dialog_Closed;
                _dialog.Container.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Container_PreviewMouseLeftButtonDown);
                // Lets a newly selected transition retarget the dialog; Dialog_Closed removes this
                // subscription.
                EditingSolution.GetEvent<MovieSelectedChangedEvent>().Subscribe(viewModel.HandleMovieSelectedChangedEvent);
            }
            else
            {
                viewModel = _dialog.DataContext as SetTransDurationViewModel;
            }

            viewModel.SetTransItem(item);

            _dialog.Show();
        }

        public static void Close()
        {
            if (_dialog != null)
            {
                // Closing raises Closed, whose handler unsubscribes and detaches the item before
                // the field is cleared.
                _dialog.Close();
                _dialog = null;
            }
        }

        public static void CheckDeleted(TransitionItem item)
        {
            if (_dialog != null)
            {
                SetTransDurationViewModel viewModel = _dialog.DataContext as SetTransDurationViewModel;
                if (viewModel != null && viewModel._item == item)
                {
                    Close();
                }
            }
        }

        private static void Dialog_Activated(object sender, EventArgs e)
        {
            SetTransDurationViewModel viewModel = (sender as SetTransDurationDlg).DataContext as SetTransDurationViewModel;
            if (viewModel != null && viewModel._item != null && !viewModel._item.IsSelected && EditingViewSolution.MovieView != null)
            {
                EditingViewSolution.MovieView.Selected.OnlySelectedItem = viewModel._item;
            }
        }

        /// <summary>
        /// A click anywhere in the dialog makes the edited transition the timeline's only selection
        /// again if something else was selected meanwhile. It reads the static _dialog, not sender.
        /// </summary>
        private static void Container_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetTransDurationViewModel viewModel = _dialog.DataContext as SetTransDurationViewModel;
            if (viewModel != null && viewModel._item != null && !viewModel._item.IsSelected && EditingViewSolution.MovieView != null)
            {
                EditingViewSolution.MovieView.Selected.OnlySelectedItem = viewModel._item;
            }
        }

        private static void Dialog_Closed(object sender, EventArgs e)
        {
            (sender as SetTransDurationDlg).Closed -= Dialog_Closed;
            (sender as SetTransDurationDlg).Activated -= Dialog_Activated;
            SetTransDurationViewModel viewModel = (sender as SetTransDurationDlg).DataContext as SetTransDurationViewModel;
            if (viewModel != null)
            {
                EditingSolution.GetEvent<MovieSelectedChangedEvent>().Unsubscribe(viewModel.HandleMovieSelectedChangedEvent);
                // Null removes the item's PropertyChanged handler, so the item no longer holds
                // this view model.
                viewModel.SetTransItem(null);
            }
        }

        private void SetTransItem(TransitionItem item)
        {
            if (_item != null)
            {
                _item.PropertyChanged -= item_PropertyChanged;
            }

            _item = item;

            if (_item != null)
            {
                // The guard is on while the range changes. Duration is then set through its field
                // and announced, so loading an item records no undo step and writes nothing back.
                ShouldKeepTransItemDuration = true;

                Minimum = TimeLineConstant.MIN_TRANSITION_DURATION;
                Maximum = _item.MaxDuration;

                ShouldKeepTransItemDuration = false;
                _duration = _item.Duration;
                OnPropertyChanged("Duration");
                _item.PropertyChanged += item_PropertyChanged;
            }
        }

        private void HandleMovieSelectedChangedEvent( MovieSelectedChangedEventArgs arg )
        {
            if ( EditingViewSolution.MovieView != null )
            {
                var selectedItem = EditingViewSolution.MovieView.Selected.OnlySelectedItem;
                // With no single selected item, or one that is not a transition, the dialog keeps
                // its current item.
                if ( selectedItem != null )
                {
                    TransitionItem transItem = selectedItem.GetVirtualItem as TransitionItem;
                    if ( transItem != null && transItem != _item )
                    {
                        SetTransItem( transItem );
                    }
                }
            }
        }

        private void item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any property change on the item refreshes range and value exactly as SetTransItem
            // does, without subscribing again.
            if (_item != null)
            {
                ShouldKeepTransItemDuration = true;
                Minimum = TimeLineConstant.MIN_TRANSITION_DURATION;
                Maximum = _item.MaxDuration;

                ShouldKeepTransItemDuration = false;
                _duration = _item.Duration;
                OnPropertyChanged("Duration");
            }
        }
        #endregion

        #region private method
        private void OnDurationChanged()
        {
            if (_item == null)
            {
                return;
            }

            if (ShouldKeepTransItemDuration)
            {
                return;
            }

            // Groups the change into one undo unit under this label, with
            // EditingViewSolution.OnTimelineChanged passed along.
            _item.UndoHistory.Start("UndoUnit_SetTransitionDuration", EditingViewSolution.OnTimelineChanged);

            _item.ChangeDuration(Duration);

            _item.UndoHistory.Commit();

            // XSwitch transitions put the playhead on their last frame, others on their first; for
            // example, StartTime 100 and Duration 30 give 129. The event is published only when
            // the playhead is elsewhere.
            if (_item.TransitionType == TransitionType.XSwitch &&
                EditingViewSolution.MovieView != null &&
                EditingViewSolution.MovieView.TimeShow.CurrentTime != _item.StartTime + _item.Duration - 1L)
            {
                EditingSolution.GetEvent<MovieTimeShowChangedEvent>().Publish(
                    new MovieTimeShowChangedEventArgs(EditingViewSolution.MovieView.TimeShow.CurrentTime, _item.StartTime + _item.Duration - 1L));
            }
            else if (EditingViewSolution.MovieView != null && EditingViewSolution.MovieView.TimeShow.CurrentTime != _item.StartTime)
            {
                EditingSolution.GetEvent<MovieTimeShowChangedEvent>().Publish(
                        new MovieTimeShowChangedEventArgs(EditingViewSolution.MovieView.TimeShow.CurrentTime, _item.StartTime));
            }
        }
        #endregion
    }
}
