/*
 * Wraps a Marker for an easy-mode tree item. It re-raises the marker's property changes, exposes
 * its position and enabled state, and builds a context menu on first use. When the view element
 * loads, it finds a named ancestor container, chosen by whether the parent is an audio or music
 * item, and hooks left-button handlers. A press captures the mouse, records X relative to that
 * container, opens an undo step on the parent's data model and hooks MouseMove. Each move shifts
 * Position by the matching time span, and release unhooks moving, frees capture and commits the
 * step.
 */
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace SelleVan.EditingUI
{
    public sealed class EasyModeBeatMarkerViewModel : TreeViewItemViewModel
    {
        private Marker _model;
        private ObservableCollection<MenuItemSource> _menuActions;
        private FrameworkElement _audioItemContainer;
        /// <summary>
        /// Anchor X of the last applied drag step; it only moves when a step is applied, so small
        /// moves build up against the same anchor until they pass the threshold.
        /// </summary>
        private double _prevMouseX;
        public EasyModeBeatMarkerViewModel(EasyModeVisualItemViewModel parent, Marker model)
            : base(parent)
        {
            _model = model;

            // Re-raises every model property change under the same name, so bindings on Position
            // and UIPosition refresh when the marker changes.
            _model.PropertyChanged += Model_PropertyChanged;
        }

        public long Position
        {
            get { return _model.Position; }
        }

        public double UIPosition
        {
            get { return _model.UIPosition; }
            set { _model.UIPosition = value; }
        }

        /// <summary>
        /// Maps straight to the marker's IsEnabled flag.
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
            get { return _model; }
        }

        #region Commands
        public ObservableCollection<MenuItemSource> MenuActions
        {
            get
            {
                // Built on first read; InitContextMenu goes back through this getter, but the
                // field is already set by then, so it does not recurse.
                if (_menuActions == null)
                {
                    _menuActions = new ObservableCollection<MenuItemSource>();
                    InitContextMenu();
                }
                return _menuActions;
            }
        }

        /// <summary>
        /// Each read returns a new command instance wrapping the same handler.
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnLoaded);
            }
        }

        public ICommand UnloadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnUnloaded);
            }
        }

        public ICommand IRemoveMeCommand
        {
            get
            {
                return new DelegateCommand<object>(RemoveMe);
            }
        } 
        #endregion

        #region Private Methods
        /// <summary>
        /// Looks for an audio parent first, then a music parent, and adds previous, next, delete
        /// and delete-all entries. The delete entry also gets this view model as an extra argument.
        /// If neither parent is found, the menu stays empty.
        /// </summary>
        private void InitContextMenu()
        {
            var audioViewModel = FindParent<EasyModeAudioItemViewModel>();
            if (audioViewModel != null)
            {
                MenuActions.Add(new MenuItemSource(
                    Strings.EditingUIMenuPreviousBeatMarker,
                    audioViewModel.IPreviousBeatMarkerCommand));
                MenuActions.Add(new MenuItemSource(
                    Strings.EditingUIMenuNextBeatMarker,
                    audioViewModel.INextBeatMarkerCommand));
                MenuActions.Add(new MenuItemSource(
                    Strings.EditingUIMenuDeleteBeatMarker,
                    audioViewModel.IDeleteBeatMarkerCommand, this));
                MenuActions.Add(new MenuItemSource(
                    Strings.EditingUIMenuDeleteAllBeatMarker,
                    audioViewModel.IDeleteAllBeatMarkersCommand)); 
                // Returning here keeps a marker under an audio item from also getting the music
                // entries.
                return;
            }
            var musicViewModel = FindParent<EasyModeMusicItemViewModel>();
            if (musicViewModel != null)
            {
                MenuActions.Add(new MenuItemSource(
                    Strings.EditingUIMenuPreviousBeatMarker,
                    musicViewModel.IPreviousBeatMarkerCommand));
                MenuActions.Add(new MenuItemSource(
                    Strings.EditingUIMenuNextBeatMarker,
                    musicViewModel.INextBeatMarkerCommand));
                MenuActions.Add(new MenuItemSource(
                    Strings.EditingUIMenuDeleteBeatMarker,
                    musicViewModel.IDeleteBeatMarkerCommand, this));
                MenuActions.Add(new MenuItemSource(
                    Strings.EditingUIMenuDeleteAllBeatMarker,
                    musicViewModel.IDeleteAllBeatMarkersCommand));
            } 
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        private void OnLoaded(object sender)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                // The container name depends on the parent type; for any other parent the field
                // keeps its old value.
                if (Parent is EasyModeAudioItemViewModel)
                    _audioItemContainer = fe.FindParentByName("EasyMode_AudioContentBorder");
                else if (Parent is EasyModeMusicItemViewModel)
                    _audioItemContainer = fe.FindParentByName("EasyModeMusicItemGrid");                

                fe.MouseLeftButtonDown += fe_MouseLeftButtonDown;
                fe.MouseLeftButtonUp += fe_MouseLeftButtonUp;
            }
        }

        private void OnUnloaded(object sender)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                fe.MouseLeftButtonDown -= fe_MouseLeftButtonDown;
                fe.MouseLeftButtonUp -= fe_MouseLeftButtonUp;
            }
        }

        private void fe_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                fe.MouseMove -= fe_MouseMove;
                Mouse.Capture(null);
            }

            // Commits on the same history that the press started on, found in the same
            // audio-then-music order.
            var audioViewModel = FindParent<EasyModeAudioItemViewModel>();
            if (audioViewModel != null)
            {
                audioViewModel.DataModel.UndoHistory.Commit();
            }
            else
            {
                var musicViewModel = FindParent<EasyModeMusicItemViewModel>();
                if (musicViewModel != null)
                {
                    musicViewModel.DataModel.UndoHistory.Commit();
                }
            }
        }

        private void fe_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a single click starts a drag; on a double click nothing is captured, no move
            // handler is hooked and no undo step is opened.
            if (e.ClickCount != 1)
                return;

            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                // Capture keeps move and release events coming to this element even after the
                // pointer leaves it.
                Mouse.Capture(fe);

                _prevMouseX = e.GetPosition(_audioItemContainer).X;

                fe.MouseMove += fe_MouseMove;
            }

            var audioViewModel = FindParent<EasyModeAudioItemViewModel>();
            if (audioViewModel != null)
            {
                audioViewModel.DataModel.UndoHistory.Start("Set Beat Marker Position in Easy Mode");
            }
            else
            {
                var musicViewModel = FindParent<EasyModeMusicItemViewModel>();
                if (musicViewModel != null)
                {
                    musicViewModel.DataModel.UndoHistory.Start("Set Beat Marker Position in Easy Mode");
                }
            }
        }
        private void fe_MouseMove(object sender, MouseEventArgs e)
        {
            // Ignores moves that arrive after the button is no longer held.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            AudioItem item = null;

            var audioViewModel = FindParent<EasyModeAudioItemViewModel>();
            if (audioViewModel != null)
            {
                item = audioViewModel.DataModel as AudioItem;
            }
            else
            {
                var musicViewModel = FindParent<EasyModeMusicItemViewModel>();
                if (musicViewModel != null)
                {
                    item = musicViewModel.DataModel as AudioItem;
                }
            }
            if (item != null)
            {
                EasyModeViewModel eModeViewModel = FindParent<EasyModeViewModel>();

                double curMouseX = e.GetPosition(_audioItemContainer).X;

                // With a threshold of 4, moving from X 100 to 103 changes nothing; moving to 105
                // applies a step and makes 105 the new anchor.
                if (System.Math.Abs(_prevMouseX - curMouseX) > SystemParameters.MinimumHorizontalDragDistance)
                {
                    // Both X values go through the same margin-to-time mapping at the current UI
                    // height, and only their difference is applied. The marker moves by the time
                    // span of the mouse delta rather than jumping to the time under the pointer.
                    long curMarkerTimeStamp = EasyModeConstant.GetMusicTimeByMargin(curMouseX, eModeViewModel.EasyModeUIHeight);
                    long prevMarkerTimeStamp = EasyModeConstant.GetMusicTimeByMargin(_prevMouseX, eModeViewModel.EasyModeUIHeight);
                    long offsetTime = curMarkerTimeStamp - prevMarkerTimeStamp;

                    _model.Position += offsetTime;

                    _prevMouseX = curMouseX;

                    UpdateUIPosition();
                }
            }
        }

        /// <summary>
        /// Only a music parent recalculates UIPosition from the new Position; under an audio parent
        /// this step leaves UIPosition unchanged.
        /// </summary>
        private void UpdateUIPosition()
        {
            EasyModeMusicItemViewModel music = Parent as EasyModeMusicItemViewModel;
            if (music == null)
                return;
            _model.UIPosition = music.GetBeatMarkerUIPosition(_model.Position);
        }

        private void RemoveMe(object param)
        {

        }
        #endregion
    }
}
