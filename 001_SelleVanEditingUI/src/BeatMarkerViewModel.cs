/*
 * View model for a beat marker on an audio clip: it wraps a Marker, re-raises its property
 * changes, and lets the user drag it along the clip. OnLoaded hooks mouse handlers on the marker's
 * element; a single-click press captures the mouse and opens an undo step on the parent audio
 * item, each move converts the pixel offset to time at the current zoom, clamps it to the clip and
 * marks the marker manually set, and release frees capture and commits. As a magnetic object it
 * reports its absolute timeline position and shows or hides an arrow adorner when snapped to.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using System.ComponentModel;

using SelleVan.Common;
using SelleVan.Editing;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    public sealed class BeatMarkerViewModel : TreeViewItemViewModel, IMagneticObject<long>
    {
        private Marker _model;

        /// <summary>
        /// The one arrow currently shown, kept so it can be removed before another is added or when
        /// hidden.
        /// </summary>
        private Adorner _magnetAdorner = null;
        
        public BeatMarkerViewModel(VisualItemViewModel parent, Marker model)
            : base(parent)
        {
            _model = model;
            // Forwards each model change under the same property name so bindings on this view
            // model refresh.
            _model.PropertyChanged += new PropertyChangedEventHandler(Model_PropertyChanged);           
        }

        /// <summary>
        /// Offset from the parent clip's start, not a timeline position; the magnet code adds the
        /// parent's StartTime.
        /// </summary>
        public long Position
        {
            get
            {
                return _model.Position;
            }
        }

        public double UIPosition
        {
            get
            {
                return _model.UIPosition;
            }

            set
            {
                _model.UIPosition = value;                  
            }
        }

        /// <summary>
        /// A disabled marker offers no magnet position.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return _model.IsEnabled;
            }
        }

        internal Marker Model
        {
            get
            {
                return _model;
            }
        }

        private ObservableCollection<MenuItemSource> _menuActions;
        public ObservableCollection<MenuItemSource> MenuActions
        {
            get
            {
                // Assigned before InitContextMenu runs, because that method adds items through
                // this getter and would otherwise recurse.
                if (_menuActions == null)
                {
                    _menuActions = new ObservableCollection<MenuItemSource>();

                    InitContextMenu();
                }

                return _menuActions;
            }
        }

        public System.Windows.Input.ICommand LoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnLoaded);
            }
        }

        public System.Windows.Input.ICommand UnloadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnUnloaded);
            }
        }

        public System.Windows.Input.ICommand IRemoveMeCommand
        {
            get
            {
                return new DelegateCommand<object>(RemoveMe);
            }
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Drag X positions are measured against this fixed ancestor rather than the marker
        /// element, which moves during the drag.
        /// </summary>
        private FrameworkElement _audioItemContainer;
        private double _dragStartX;
        /// <summary>
        /// Pointer X and marker position at press; each move computes the new position from these,
        /// not from the previous move.
        /// </summary>
        private Int64 _positionStart;

        private void OnLoaded(object sender)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                _audioItemContainer = fe.FindParentByName("AudioItemGrid");

                // OnUnloaded removes these; removing a new delegate instance works because
                // delegates compare equal by target and method.
                fe.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(fe_MouseLeftButtonDown);
                fe.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(fe_MouseLeftButtonUp);
            }
        }

        void fe_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            AudioItemViewModel audioItem = FindParent<AudioItemViewModel>();
            if (audioItem != null)
            {
                FrameworkElement fe = sender as FrameworkElement;
                if (fe != null)
                {
                    fe.MouseMove -= new System.Windows.Input.MouseEventHandler(fe_MouseMove);
                    System.Windows.Input.Mouse.Capture(null);
                }

                // Closes the undo step opened at press, so a whole drag undoes as one change.
                audioItem.DataModel.UndoHistory.Commit();
            }
        }

        void fe_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Double-clicks neither capture the mouse nor start an undo step.
            if (e.ClickCount != 1)
            {
                return;
            }

            AudioItemViewModel audioItem = FindParent<AudioItemViewModel>();
            if (audioItem != null)
            {
                FrameworkElement fe = sender as FrameworkElement;
                if (fe != null)
                {
                    // Capture keeps move and release events arriving when the pointer leaves the
                    // marker.
                    System.Windows.Input.Mouse.Capture(fe);

                    _dragStartX = e.GetPosition(_audioItemContainer).X;
                    _positionStart = _model.Position;

                    fe.MouseMove += new System.Windows.Input.MouseEventHandler(fe_MouseMove);
                }

                audioItem.DataModel.UndoHistory.Start("Set Beat Marker Position in Advanced mode");
            }
        }

        void fe_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            AudioItemViewModel audioItem = FindParent<AudioItemViewModel>();

            if (audioItem != null)
            {
                double newStartX = e.GetPosition(_audioItemContainer).X;
                double deltaX = TimeLineConstant.GetRoundUIWidthFromUIWidth(EditingViewSolution.EditViewModel.CurrentTimeline.Zoom, (newStartX - _dragStartX));

                // Moves within the system drag threshold put the marker back at its start position
                // and leave its type unchanged.
                if (Math.Abs(deltaX) > SystemParameters.MinimumHorizontalDragDistance)
                {
                    Int64 startTimePosition = _positionStart + TimeLineConstant.ConvertUIWidthToTime(
                        EditingViewSolution.EditViewModel.CurrentTimeline.Zoom, deltaX);

                    VisualItemViewModel parent = Parent as VisualItemViewModel;
                    if (parent != null)
                    {
                        // Clamped to the parent clip: start 500 with a drag worth -700 gives -200,
                        // stored as 0.
                        if (startTimePosition < 0)
                        {
                            startTimePosition = 0;
                        }
                        else if (startTimePosition > parent.Duration)
                        {
                            startTimePosition = parent.Duration;
                        }
                    }

                    _model.Position = startTimePosition;

                    // When dragging manner => Marker Type: Manual Set
                    _model.MarkerType = ClipMarkerType.ManualSet;
                }
                else
                {
                    _model.Position = _positionStart;
                }

                // Keeps the pixel position in step with the new time on every move.
                UpdateUIPosition();                
            }
        }

        private void UpdateUIPosition()
        {
            // Uses only the direct parent, unlike the handlers that search upward with FindParent.
            AudioItemViewModel audioItem = Parent as AudioItemViewModel;
            if (audioItem == null)
            {
                return;
            }

            _model.UIPosition = audioItem.GetBeatMarkerUIPosition(_model.Position);
        }

        private void OnUnloaded(object sender)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                fe.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(fe_MouseLeftButtonDown);
                fe.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(fe_MouseLeftButtonUp);
            }
        }

        private void RemoveMe(object param)
        {
            // Not support Remove Makrers in Basic/Advanced Mode
        }

        private void InitContextMenu()
        {
            // Each entry runs a command of the parent audio item; only the delete entry is also
            // given this view model.
            MenuActions.Add(new MenuItemSource(Strings.EditingUIMenuPreviousBeatMarker, FindParent<AudioItemViewModel>().IPreviousBeatMarkerCommand, false));
            MenuActions.Add(new MenuItemSource(Strings.EditingUIMenuNextBeatMarker, FindParent<AudioItemViewModel>().INextBeatMarkerCommand, false));
            MenuActions.Add(new MenuItemSource(Strings.EditingUIMenuDeleteBeatMarker, FindParent<AudioItemViewModel>().IDeleteBeatMarkerCommand, this, false));
            MenuActions.Add(new MenuItemSource(Strings.EditingUIMenuDeleteAllBeatMarker,
                FindParent<AudioItemViewModel>().IDeleteAllBeatMarkersCommand, false));
        }

        #region IMagenticObject

        /// <summary>
        /// Get magnet positions of current object
        /// </summary>
        /// <returns></returns>
        public List<long> GetMagnetPosList()
        {
            List<long> posList = new List<long>();

            VisualItemViewModel parentItem = FindParent<VisualItemViewModel>();
            if ((parentItem != null) && IsValid)
            {
                // Parent at 1000 with the marker at 250 gives 1250; the list stays empty with no
                // parent or a disabled marker.
                posList.Add(parentItem.StartTime + Position);
            }

            return posList;
        }

        /// <summary>
        /// Show the magnet indicoator
        /// </summary>
        public void ShowMagnetIndicator(long magnetedPos, TimelineMagnetAction action)
        {
            // -1 means nothing was snapped to.
            if (magnetedPos == -1)
            {
                return;
            }

            VisualItemViewModel parentItem = FindParent<VisualItemViewModel>();
            if ((parentItem != null) && (parentItem.View != null))
            {
                long position = parentItem.StartTime + Position;
                // Shown only when the snap landed on this marker; the arrow's x is the marker's
                // share of the clip times the clip's width, so 250 of 1000 on a 400-pixel clip
                // gives 100.
                if (magnetedPos == position)
                {
                    AdornerLayer adorner = AdornerLayer.GetAdornerLayer(parentItem.View);
                    if (adorner != null)
                    {
                        // Remove the existent adorner
                        if (_magnetAdorner != null)
                        {
                            adorner.Remove(_magnetAdorner);
                            _magnetAdorner = null;
                        }

                        // Show the magnet indicator for marker
                        _magnetAdorner = new MagnetUpArrowAdorner(parentItem.View,
                                parentItem.View.ActualWidth * ((double)this.Position / (double)parentItem.Duration), 
                                10);
                        adorner.Add(_magnetAdorner);

                        IsShowMagnetIndicator = true;
                    }
                }
            }
        }

        /// <summary>
        /// Hide the magnet indicator
        /// </summary>
        public void HideMagnetIndicator(TimelineMagnetAction action)
        {
            // Removes the arrow if one is shown.
            VisualItemViewModel parentItem = FindParent<VisualItemViewModel>();
            if ((parentItem != null) && (parentItem.View != null))
            {
                AdornerLayer adorner = AdornerLayer.GetAdornerLayer(parentItem.View);
                if ((adorner != null) && (_magnetAdorner != null))
                {
                    adorner.Remove(_magnetAdorner);
                    _magnetAdorner = null;
                }
            }
        }

        /// <summary>
        /// Is showing the magnet indicator
        /// </summary>
        public bool IsShowMagnetIndicator {get;set;}

        #endregion

    }
}
