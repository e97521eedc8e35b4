/*
 * Presents one audio clip on the timeline: volume, waveform visibility, audio stream choice,
 * fades, its context menu and the beat markers drawn over its waveform. The constructor fills the
 * marker list from the AudioItem's BeatMarkerManager and subscribes to that manager's marker
 * collection; any change there, a waveform scroll or loading the view runs UpdateBeatMarkers.
 * UpdateBeatMarkers rebuilds the list on the dispatcher, keeping only markers that fall inside the
 * visible waveform area and are far enough apart in pixels. Marker navigation and creation checks
 * query that displayed list, not the full manager list. Edits to markers, the audio stream and the
 * volume popup go through History so each becomes one undo step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Ellemex.License;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    public class AudioItemViewModel : AVFileItemViewModel
    {
        /// <summary>
        /// Display list of beat markers; after the first UpdateBeatMarkers it holds only markers
        /// that passed CanDisplayMarker, and it is replaced by a new collection rather than edited
        /// in place.
        /// </summary>
        private ObservableCollection<BeatMarkerViewModel> _beatMarkers;
        /// <summary>
        /// The command fields start null and are created on first read of their ICommand property,
        /// so each view model keeps one instance per command.
        /// </summary>
        private DelegateCommand<object> _previousBeatMarkerCommand;
        private DelegateCommand<object> _nextBeatMarkerCommand;
        private DelegateCommand<object> _deleteBeatMarkerCommand;
        private DelegateCommand<object> _deleteAllBeatMarkersCommand;
        private DelegateCommand<object> _createBeatMarkerCommand;
        /// <summary>
        /// Volume button found in the loaded view; it stays null until OnLoaded finds it and is
        /// reset to null in OnUnLoaded so the mouse handlers can test for it.
        /// </summary>
        private Button _audioSliderButton;
        private DelegateCommand<object> _selectAudioStreamCommand;

        public AudioItemViewModel(AudioItem item, TreeViewItemViewModel parent)
            : base(item, parent)
        {
            // Starts with every marker the manager holds. The pixel and visibility filtering only
            // applies once UpdateBeatMarkers runs.
            _beatMarkers = new ObservableCollection<BeatMarkerViewModel>();
            foreach (Marker marker in item.BeatMarkerManager.ReadOnlyMarkers)
            {
                _beatMarkers.Add(new BeatMarkerViewModel(this, marker));
            }

            // Keeps the display list in step with the model; the matching unsubscribe is in
            // Dispose.
            item.BeatMarkerManager.ReadOnlyMarkers.CollectionChanged += BeatMarker_CollectionChanged;
        }

        public long AudioStreamDuration => (_model as AudioItem).AudioStreamDuration;

        public string FullName
        {
            get
            {
                // Without an AssetID the name is an empty string rather than null.
                if (_model.AssetID != null)
                {
                    return _model.AssetID.MediaAsset.FullName;
                }

                return string.Empty;
            }
        }

        public bool IsWaveFormVisible
        {
            get { return (_model as AudioItem).IsWaveFormVisible; }
            set { (_model as AudioItem).IsWaveFormVisible = value; }
        }

        public bool CanUseBeatMarker
        {
            get
            {
                // Needs a positive license value for beat detection and a clip that does not sit
                // on the timeline's narration track.
                return LicenseHelper.GetLimitationValue(LicenseLimitationId.BeatDetectionCount, false, false) > 0 && !IsInNarrationTrack;
            }
        }

        public bool IsInNarrationTrack
        {
            get
            {
                if (ParentTrack != null)
                {
                    AudioTrack audioTrack = ParentTrack.DataModel as AudioTrack;
                    Timeline timeline = ParentTrack.Timeline.DataModel;
                    // Reference comparison: true only when the parent track's model is the very
                    // object the timeline holds as its narration track.
                    if (audioTrack != null && timeline != null && audioTrack == timeline.NarrationTrack)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public ObservableCollection<BeatMarkerViewModel> BeatMarkers
        {
            get
            {
                return _beatMarkers;
            }
        }

        public double VolumeValue
        {
            get
            {
                // Volume is the first property of the first base effect, read as an
                // FXPropertyDouble; the setter writes the same property and does not clamp it to
                // MinVolume or MaxVolume.
                return (((_model as AudioItem).ReadOnlyBaseEffects[0].EffectProperty.Properties[0] as FXPropertyDouble)).Value;
            }
            set
            {
                ((_model as AudioItem).ReadOnlyBaseEffects[0].EffectProperty.Properties[0] as FXPropertyDouble).Value = value;
            }
        }

        /// <summary>
        /// Fixed lower bound of 0 exposed with VolumeValue for the volume control.
        /// </summary>
        public double MinVolume
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Fixed upper bound of 2 exposed with VolumeValue for the volume control.
        /// </summary>
        public double MaxVolume
        {
            get
            {
                return 2;
            }
        }

        public bool IsSeamless
        {
            get { return (_model as AudioItem).IsSeamless; }
        }

        #region Commands
        /// <summary>
        /// Each command wraps the matching protected Execute and CanExecute methods below. Its
        /// parameter comes from the command binding or menu item.
        /// </summary>
        public ICommand IPreviousBeatMarkerCommand
        {
            get
            {
                if (_previousBeatMarkerCommand == null)
                {
                    _previousBeatMarkerCommand = new DelegateCommand<object>((param) => 
                        {
                            PreviousBeatMarkerCommandExecute(param); 
                        }, 
                        (param) => 
                        {
                            return CanPreviousBeatMarkerCommandExecute(param);
                        });
                }
                return _previousBeatMarkerCommand;
            }
        }

        public ICommand INextBeatMarkerCommand
        {
            get
            {
                if (_nextBeatMarkerCommand == null)
                {
                    _nextBeatMarkerCommand = new DelegateCommand<object>((param) =>
                        {
                            NextBeatMarkerCommandExecute(param);
                        },
                        (param) =>
                        {
                            return CanNextBeatMarkerCommandExecute(param);
                        });
                }
                return _nextBeatMarkerCommand;
            }
        }

        public ICommand IDeleteBeatMarkerCommand
        {
            get
            {
                if (_deleteBeatMarkerCommand == null)
                {
                    _deleteBeatMarkerCommand = new DelegateCommand<object>((param) =>
                        {
                            DeleteBeatMarkerCommandExecute(param);
                        },
                        (param) =>
                        {
                            return CanDeleteBeatMarkerCommandExecute(param);
                        });
                }
                return _deleteBeatMarkerCommand;
            }
        }

        public ICommand IDeleteAllBeatMarkersCommand
        {
            get
            {
                if (_deleteAllBeatMarkersCommand == null)
                {
                    _deleteAllBeatMarkersCommand = new DelegateCommand<object>((param) =>
                        {
                            DeleteAllBeatMarkersCommandExecute(param);
                        },
                        (param) =>
                        {
                            return CanDeleteAllBeatMarkersCommandExecute(param);
                        });
                }
                return _deleteAllBeatMarkersCommand;
            }
        }

        public ICommand ICreateBeatMarkerCommand
        {
            get
            {
                if (_createBeatMarkerCommand == null)
                {
                    _createBeatMarkerCommand = new DelegateCommand<object>((param) =>
                        {
                            CreateBeatMarkCommandExecute(param);
                        },
                        (param) =>
                        {
                            return CanCreateBeatMarkCommandExecute(param);
                        });
                }
                return _createBeatMarkerCommand;
            }
        }

        public ICommand SelectAudioStreamCommand
        {
            get
            {
                if (_selectAudioStreamCommand == null)
                {
                    _selectAudioStreamCommand = new DelegateCommand<object>((param) =>
                        {
                            // Returns without change when the license value for advanced audio
                            // editing is not positive.
                            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.AdvancedEditingAudioClip, false, true) <= 0)
                            {
                                return;
                            }

                            // Only a boxed int is accepted; the audio stream menu items built in
                            // InitContextMenu pass the stream index from the asset's
                            // AudioStreamIndexList.
                            if (param is int)
                            {
                                AudioItem audio = _model as AudioItem;
                                if (audio != null)
                                {
                                    // Wrapping the change in a History transaction makes it one
                                    // undo step, with EditingViewSolution.OnTimelineChanged passed
                                    // as the callback.
                                    History.Start("Update the audio stream",EditingViewSolution.OnTimelineChanged);
                                    audio.ChangeAudioStreamIndex((int)param);
                                    History.Commit();
                                }
                            }
                        },
                        (param) =>
                        {
                            // Availability depends only on the clip not being locked; the license
                            // check runs at execution.
                            return !IsLocked;
                        });
                }
                return _selectAudioStreamCommand;
            }
        }
        #endregion

        #region BeatMarker Related
        /// <summary>
        /// Converts a marker's clip position to pixels and says whether to draw it: it must lie in
        /// [start, end] and be at least 4 pixels from the last drawn marker. Example: posFactor
        /// 0.01, position 5000 gives 50; with start 0, end 300 and lastPosition 48 the gap is 2, so
        /// it is skipped. With lastPosition -1 the first marker needs a pixel position of 3 or
        /// more.
        /// </summary>
        internal bool CanDisplayMarker(double markerPosition, double posFactor, double start, double end, double lastPosition, ref double newPosition)
        {
            newPosition = posFactor * markerPosition;
            return (newPosition >= start && newPosition <= end &&
                Math.Abs(newPosition - lastPosition) >= 4.0);
        }

        internal WaveformDrawer GetWaveformDrawer()
        {                        
            // Stays null when the view is not set or has no child named "WaveFormBoard"; callers
            // check for null.
            WaveformDrawer waveformDraw = null;
            if (_view != null)
            {
                waveformDraw = _view.FindChildByName("WaveFormBoard") as WaveformDrawer;
            }
            return waveformDraw;
        }

        protected override void OnMouseDoubleClicked(object sender)
        {
            // Double-click opens the pre-trim dialog only when the advanced audio editing license
            // value is positive.
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.AdvancedEditingAudioClip, false, true) <= 0)
            {
                return;
            }

            PreTrimHelper.ShowPreTrimDlg(_model,PreTrimType.Audio,PreTrimPlace.Timeline);
        }

        internal bool IsCanDoFadeIn()
        {
            // Duration must be strictly greater than the audio transition length converted by
            // RefTime.DurationToFrameCount at the project FrameRate. If that conversion gave 30, a
            // clip of duration 30 could not fade and one of 31 could.
            return Duration > RefTime.DurationToFrameCount(AssetConfiguration.AudioTransitionDuration * RefTime.UNIT_PER_SECOND, FrameRate);
        }

        internal void DoFadeIn()
        {
            if (IsCanDoFadeIn())
            {
                // The transition is built with the item's own DataModel.FrameRate, while the
                // length check above uses the project setting.
                TransitionItem trans = TimelineHelper.CreateFadeInTransition(DataModel.FrameRate);

                long transDuration = trans.Duration;
                if (FadeInTransition != null)
                {
                    // Any existing fade-in is removed first so the clip never holds two.
                    RemoveTransition(FadeInTransition);
                }
                // A fade-out that begins less than one transition length after the clip start
                // would overlap the new fade-in. Example: StartTime 100, length 30, fade-out at
                // 120 gives 20 < 30, so it is removed.
                if (FadeOutTransition != null && FadeOutTransition.StartTime - StartTime < transDuration)
                {
                    RemoveTransition(FadeOutTransition);
                }

                // The same distance test is applied to the next item's fade-in, measured from this
                // clip's start.
                if (NextItem != null && NextItem.FadeInTransition != null && NextItem.FadeInTransition.StartTime - StartTime < transDuration)
                {
                    NextItem.RemoveTransition(NextItem.FadeInTransition);
                }

                trans.TransitionType = TransitionType.AlphaFadeIn;
                // The fade-in is anchored at the clip start and spans trans.Duration.
                trans.StartTime = StartTime;
                AddTransition(trans, trans.TransitionType);
            }
        }

        internal bool IsCanDoFadeOut()
        {
            return Duration > RefTime.DurationToFrameCount(AssetConfiguration.AudioTransitionDuration * RefTime.UNIT_PER_SECOND, FrameRate);
        }

        /// <summary>
        /// Project-wide frame rate from the current solution's settings, used only by the fade
        /// length checks.
        /// </summary>
        private double FrameRate
        {
            get
            {
                return EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
            }
        }

        internal void DoFadeOut()
        {
            if (IsCanDoFadeOut())
            {
                TransitionItem trans = TimelineHelper.CreateFadeOutTransition(DataModel.FrameRate);

                long transDuration = trans.Duration;
                if (FadeOutTransition != null)
                {
                    RemoveTransition(FadeOutTransition);
                }
                // The fade-in is removed when the space left after it to the clip end is shorter
                // than the fade-out. Example: StartTime 100, Duration 200 (end 300), fade-in 100
                // to 130 leaves 170 of room; with length 30 it stays.
                if (FadeInTransition != null && (StartTime + Duration - (FadeInTransition.StartTime + FadeInTransition.Duration) < transDuration))
                {
                    RemoveTransition(FadeInTransition);
                }

                // The next item's fade-in is removed whenever it is a CrossDissolve, with no
                // timing test.
                if (NextItem != null && NextItem.FadeInTransition != null && NextItem.FadeInTransition.TransitionType == TransitionType.CrossDissolve)
                {
                    NextItem.RemoveTransition(NextItem.FadeInTransition);
                }

                trans.TransitionType = TransitionType.AlphaFadeOut;
                // The fade-out ends exactly at the clip end: with end 300 and length 30 it starts
                // at 270.
                trans.StartTime = StartTime + Duration - transDuration;
                AddTransition(trans, trans.TransitionType);
            }
        }

        protected override void InitContextMenu()
        {
            // Pure audio assets show the MetaData label on the pre-trim entry in place of the trim
            // label.
            var strTrimMenu = ClipMenuStringTrim;
            var audioItem = (AudioItem)_model;
            if (audioItem.AssetType == AssetType.Audio)
            {
                strTrimMenu = NVResources.Strings.MetaData;
            }
            MenuActions.Add(new MenuItemSource(strTrimMenu, TimelineCommands.PreTrimCommand, _model));
            MenuItemSource fadeMenu = new MenuItemSource(ClipMenuStringFade, null);
            fadeMenu.Items.Add(new MenuItemSource(ClipMenuStringFadeIn, TimelineCommands.FadeInCommand));
            fadeMenu.Items.Add(new MenuItemSource(ClipMenuStringFadeOut, TimelineCommands.FadeOutCommand));
            MenuActions.Add(fadeMenu);

            // One upgrade-icon flag, taken from the beat detection limit, is shared by the four
            // beat marker entries.
            bool shouldShowUpgradeIcon = LicenseHelper.IsShowUpgradeIcon(LicenseLimitationId.BeatDetectionCount);
            MenuActions.Add(new MenuItemSource(ClipMenuDetectMenuBeatDetection, GeneralCommands.OpenBeatDetectionCommand, shouldShowUpgradeIcon));
            MenuActions.Add(new MenuItemSource(NVResources.Strings.EditingUIBeatDetectReadjust,
                GeneralCommands.BeatDetectionReadjustCommand, shouldShowUpgradeIcon));
            MenuActions.Add(new MenuItemSource(NVResources.Strings.EditingUIMenuSetBeatMarker,
                ICreateBeatMarkerCommand, shouldShowUpgradeIcon));
            MenuActions.Add(new MenuItemSource(NVResources.Strings.EditingUIMenuDeleteAllBeatMarker,
                TimelineCommands.RemoveAllBeatRhythmMarkersCommand, shouldShowUpgradeIcon));

            MenuActions.Add(null);

            // The unlink entry is only added when items can be unlinked, and it is disabled for
            // groups where IsGroupForRidBlackEdge is true.
            if (CanUnlinkItems())
            {
                _linkedMenuItem = new MenuItemSource(SourceItemViewModel.UnlinkCommandContent, ILinkItemCommand);
                _linkedMenuItem.IsEnabled = !IsGroupForRidBlackEdge;
                MenuActions.Add(_linkedMenuItem);
            }

            _showKeyframeMenuItem = new MenuItemSource(ClipMenuStringHideEffectTrack, IShowKeyframeCommand);
            MenuActions.Add(_showKeyframeMenuItem);
            MenuActions.Add(new MenuItemSource(ClipMenuStringDeleteAllEffects, TimelineCommands.DelecteAllEffectsCommand));

            // Kept in a field so ContextMenu_Opened can switch its header between show and hide.
            _showWaveFormMenu = new MenuItemSource(ClipMenuStringShowWaveForm, TimelineCommands.ShowWaveFormCommand);
            MenuActions.Add(_showWaveFormMenu);

            MenuItemSource audioStreamMenu = new MenuItemSource(NVResources.Strings.EditingUIClipMenuAudioStream, null);
            // The stream count is read only when AssetID, MediaAsset and AudioStreamIndexList are
            // all non-null; otherwise it is 0 and no stream submenu is added.
            int audioStreamCount = _model.AssetID != null && _model.AssetID.MediaAsset != null && _model.AssetID.MediaAsset.AudioStreamIndexList != null ?
                _model.AssetID.MediaAsset.AudioStreamCount : 0;
            // A non-positive license value changes the third argument of each stream item, which
            // is computed in the branches below.
            bool lincenseExprie = LicenseHelper.GetLimitationValue(LicenseLimitationId.AdvancedEditingAudioClip, false, false) <= 0;
            for (int i = 0; i < audioStreamCount; i++)
            {
                // Labels count from 1 ("Audio 1", "Audio 2"), while the command parameter is the
                // real stream index from the list, which may differ from i.
                string strAudioName = string.Format("{0} {1}", NVResources.Strings.EditingAudio, (i + 1));
                int streamIndex = _model.AssetID.MediaAsset.AudioStreamIndexList[i];
                if (lincenseExprie)
                {
                    // Under the license limit the third argument is true only for the stream
                    // matching the clip's current StreamIndex.
                    audioStreamMenu.Items.Add(new CheckableMenuItemSource(strAudioName,
                        SelectAudioStreamCommand, (_model as AVFileItem).StreamIndex == streamIndex, (_model as AVFileItem).StreamIndex == streamIndex, streamIndex));
                }
                else
                {
                    // With a valid license the third argument is true for every stream. In both
                    // branches the fourth argument marks the current StreamIndex.
                    audioStreamMenu.Items.Add(new CheckableMenuItemSource(strAudioName,
                        SelectAudioStreamCommand, true, (_model as AVFileItem).StreamIndex == streamIndex, streamIndex));
                }
            }
            // An empty submenu is left out.
            if (audioStreamMenu.Items.Count > 0)
            {
                _menuActions.Add(audioStreamMenu);
            }

            MenuActions.Add(null);
            MenuActions.Add(new MenuItemSource(ClipMenuStringCut, TimelineCommands.CutItemsCommand));
            MenuActions.Add(new MenuItemSource(ClipMenuStringCopy, TimelineCommands.CopyItemsCommand));
            MenuActions.Add(new MenuItemSource(ClipMenuStringPaste, IPasteItemsCommand));

            MenuActions.Add(null);
            MenuActions.Add(new MenuItemSource(ClipMenuStringDelete, TimelineCommands.DeleteItemsCommand));
            MenuActions.Add(new MenuItemSource(ClipMenuStringDeleteAndCloseGap, TimelineCommands.DeleteItemsCommand, TrackOperateMode.DeleteAndClosGap));
            
            MenuItemSource markerMenu = new MenuItemSource(ClipMenuStringClipMarker, null);
            markerMenu.Items.Add(new ClipMarkerMenuItemSource(ClipMenuStringSetMarker, ISetClipMarkerCommand, null));
            markerMenu.Items.Add(new MenuItemSource(ClipMenuStringPreviousMarker, IPreviousClipMarkerCommand));
            markerMenu.Items.Add(new MenuItemSource(ClipMenuStringNextMarker, INextClipMarkerCommand));
            markerMenu.Items.Add(new MenuItemSource(ClipMenuStringDeleteMarker, IDeleteClipMarkerCommand));
            markerMenu.Items.Add(new MenuItemSource(ClipMenuStringDeleteAllMarkers, IDeleteAllClipMarkersCommand));
            MenuActions.Add(markerMenu);

            ColorMenuItemSource labelMenu = new ColorMenuItemSource(ClipMenuStringLabel, IChangeLabelCommand, (Brush)null);
            MenuActions.Add(labelMenu);
        }

        protected override void ContextMenu_Opened(object sender, System.Windows.RoutedEventArgs e)
        {
            // The action list is emptied before the base handler runs, so entries are built fresh
            // on each opening and do not pile up.
            MenuActions.Clear();
            base.ContextMenu_Opened(sender, e);

            // Depends on _showWaveFormMenu having been assigned by InitContextMenu before this
            // line runs.
            _showWaveFormMenu.Header = IsWaveFormVisible ? VisualItemViewModel.ClipMenuStringHideWaveForm : VisualItemViewModel.ClipMenuStringShowWaveForm;
            // These shared commands are told to re-evaluate CanExecute so their enabled state
            // matches this clip when the menu is shown.
            TimelineCommands.ShowWaveFormCommand.RaiseCanExecuteChanged();
            GeneralCommands.OpenBeatDetectionCommand.RaiseCanExecuteChanged();
            GeneralCommands.BeatDetectionReadjustCommand.RaiseCanExecuteChanged();
            TimelineCommands.RemoveAllBeatRhythmMarkersCommand.RaiseCanExecuteChanged();
        }

        protected override void OnLoaded(object sender)
        {
            base.OnLoaded(sender);

            FrameworkElement elm = sender as FrameworkElement;
            if (elm != null)
            {
                // The volume button's own ContextMenu acts as the volume popup; the handlers below
                // assume the button has one.
                _audioSliderButton = elm.FindName("AudioLevelButton") as Button;
                if (_audioSliderButton != null)
                {
                    _audioSliderButton.PreviewMouseLeftButtonDown += SliderButtn_MouseLeftButtonDown;
                    _audioSliderButton.PreviewMouseRightButtonUp += SliderButtn_MouseRightButtonUp;
                    _audioSliderButton.ContextMenu.Opened += _audioSliderButton_ContextMenu_Opened;
                    _audioSliderButton.ContextMenu.Closed += _audioSliderButton_ContextMenu_Closed;
                }
            }

            WaveformDrawer waveformDraw = GetWaveformDrawer();
            if (waveformDraw != null)
            {
                // Scrolling the waveform changes the visible area, so markers are recomputed on
                // each scroll.
                waveformDraw.ScrollContainer.ScrollChanged += ScrollContainer_ScrollChanged;
            }

            // Runs once the view exists, since UpdateBeatMarkers needs the view's ActualWidth.
            UpdateBeatMarkers();
        }

        protected override void OnUnLoaded(object sender)
        {
            // Mirrors the subscriptions made in OnLoaded so the handlers detach from the old
            // button.
            if (_audioSliderButton != null)
            {
                _audioSliderButton.PreviewMouseLeftButtonDown -= SliderButtn_MouseLeftButtonDown;
                _audioSliderButton.PreviewMouseRightButtonUp -= SliderButtn_MouseRightButtonUp;
                _audioSliderButton.ContextMenu.Opened -= _audioSliderButton_ContextMenu_Opened;
                _audioSliderButton.ContextMenu.Closed -= _audioSliderButton_ContextMenu_Closed;
                _audioSliderButton = null;
            }

            WaveformDrawer waveformDraw = GetWaveformDrawer();
            if (waveformDraw != null)
            {
                waveformDraw.ScrollContainer.ScrollChanged -= ScrollContainer_ScrollChanged;
            }

            base.OnUnLoaded(sender);
        }

        /// <summary>
        /// Restores top placement against the button with zero offsets for the next opening, then
        /// commits the volume transaction started when the popup opened.
        /// </summary>
        private void _audioSliderButton_ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            (sender as ContextMenu).Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            (sender as ContextMenu).PlacementTarget = _audioSliderButton;
            (sender as ContextMenu).HorizontalOffset = 0;
            (sender as ContextMenu).VerticalOffset = 0;
           
            // The IsStarted check keeps this from committing when no transaction is open.
            if (History != null && History.IsStarted)
            {
                History.Commit();
            }
        }

        private void _audioSliderButton_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Starts an undo transaction when the volume popup opens; all volume changes until it
            // closes fall into one History step.
            History.Start("VolumeValue");
        }

        private void SliderButtn_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the right-button release handled stops it from routing any further.
            e.Handled = true;
        }

        private void SliderButtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_audioSliderButton != null)
            {
                // Handling the press keeps it from acting as a normal click; the popup is toggled
                // by hand instead.
                e.Handled = true;
                if (!_audioSliderButton.ContextMenu.IsOpen)
                {                    
                    // PlacementTarget is set before IsOpen so the popup is positioned against the
                    // button.
                    _audioSliderButton.ContextMenu.PlacementTarget = _audioSliderButton;
                    _audioSliderButton.ContextMenu.IsOpen = true;
                    _audioSliderButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                }
                else
                {
                    _audioSliderButton.ContextMenu.IsOpen = false;
                }
            }
        }

        private void ScrollContainer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateBeatMarkers();
        }

        internal override void SetSelectedContent(VisualItemViewModel selectedContent)
        {
            // A rubber-band selection view passed in is replaced by this clip, so the clip itself
            // becomes the selected content.
            if (selectedContent is RubberBandingViewModel && (selectedContent as RubberBandingViewModel).IsRubberBandingView)
            {
                base.SetSelectedContent(this);
                return;
            }
            base.SetSelectedContent(selectedContent);
        }

        private void BeatMarker_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateBeatMarkers();
        }

        public double GetBeatMarkerUIPosition(long position)
        {
            if (_view == null)
            {
                return 0;
            }

            // Scales a clip position to pixels by the view's width. Example: ActualWidth 400,
            // Duration 2000, position 500 gives 100. Returns 0 before a view is attached.
            return (_view.ActualWidth * position) / Duration;
        }

        private void UpdateBeatMarkers()
        {
            if (_view == null)
            {
                return;
            }

            AudioItem audioItem = _model as AudioItem;
            if (audioItem == null)
            {
                return;
            }

            double lastPosition = -1;
            double newPosition = 0;

            WaveformDrawer waveformDraw = GetWaveformDrawer();
            // Without a waveform drawer the window stays 0 to 0; only a marker at pixel 0 could
            // fit, and the 4-pixel gap from lastPosition -1 rejects it, so nothing is shown.
            double start = 0;
            double end = 0;
            if(waveformDraw !=null)
            {
                waveformDraw.GetViewArea(ref start, ref end);
            }
            
            // Pixels per unit of clip duration, the same scale GetBeatMarkerUIPosition uses.
            double posFactor = _view.ActualWidth / Duration;

            // The rebuild is queued on the dispatcher. start, end and posFactor are taken now, but
            // the marker list is read when the queued work runs.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                ObservableCollection<BeatMarkerViewModel> beatMarkers = new ObservableCollection<BeatMarkerViewModel>();
                // Markers are scanned in the manager's order; the 4-pixel gap is measured from the
                // last marker kept, not from the last one scanned.
                foreach (Marker marker in audioItem.BeatMarkerManager.ReadOnlyMarkers)
                {
                    if (CanDisplayMarker(marker.Position, posFactor, start, end, lastPosition, ref newPosition))
                    {
                        lastPosition = newPosition;
                        // The computed pixel position is written back onto the model marker.
                        marker.UIPosition = newPosition;
                        beatMarkers.Add(new BeatMarkerViewModel(this, marker));
                    }
                }
                // The whole collection is swapped and PropertyChanged raised, so bindings pick up
                // the new list.
                _beatMarkers = beatMarkers;
                OnPropertyChanged("BeatMarkers");
            }));
        }        

        protected void PreviousBeatMarkerCommandExecute(object param)
        {
            TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
            if (timeline != null)
            {
                long currentTime = timeline.CurrentTime;

                // Queries the displayed list only, so markers filtered out by UpdateBeatMarkers
                // are not reachable. Example: StartTime 1000, markers at 100, 300 and 500, current
                // time 1350: 1100 and 1300 are earlier, and Last picks 1300.
                var prevMarkers = (from marker in BeatMarkers
                            let timelineTime = StartTime + marker.Position
                            where (marker.IsValid && timelineTime < currentTime)
                            orderby timelineTime
                            select timelineTime);

                if (prevMarkers.Count() > 0)
                {
                    timeline.CurrentTime = prevMarkers.Last();
                }
            }
        }

        protected bool CanPreviousBeatMarkerCommandExecute(object param)
        {
            TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
            if (timeline != null)
            {
                long currentTime = timeline.CurrentTime;

                // The same query as the execute method; the command is enabled whenever at least
                // one valid displayed marker lies before the current time.
                if ((from marker in BeatMarkers
                     let timelineTime = StartTime + marker.Position
                     where (marker.IsValid && timelineTime < currentTime)
                     orderby timelineTime
                     select timelineTime).Count() > 0)
                {
                    return true;
                }
            }
            return false;
        }

        protected void NextBeatMarkerCommandExecute(object param)
        {
            TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
            if (timeline != null)
            {
                long currentTime = timeline.CurrentTime;

                // First after ascending sort gives the nearest later marker. In the example above,
                // current time 1350 moves to 1500.
                var nextMarkers = (from marker in BeatMarkers
                                  let timelineTime = StartTime + marker.Position
                                  where (marker.IsValid && timelineTime > currentTime)
                                  orderby timelineTime
                                  select timelineTime);

                if (nextMarkers.Count() > 0)
                {
                    timeline.CurrentTime = nextMarkers.First();
                }
            }
        }

        protected bool CanNextBeatMarkerCommandExecute(object param)
        {
            TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
            if (timeline != null)
            {
                long currentTime = timeline.CurrentTime;

                // Enabled when at least one valid displayed marker lies after the current time.
                if ((from marker in BeatMarkers
                    let timelineTime = StartTime + marker.Position
                    where (marker.IsValid && timelineTime > currentTime)
                    orderby timelineTime
                    select timelineTime).Count() > 0)
                {
                    return true;
                }
            }
            return false;
        }

        protected void DeleteBeatMarkerCommandExecute(object param)
        {
            // The parameter must be the marker's view model; any other value does nothing.
            BeatMarkerViewModel beat = param as BeatMarkerViewModel;
            if (beat != null)
            {
                RemoveBeatMarker(beat.Model);
            }
        }

        /// <summary>
        /// Always enabled; the execute method does the type check.
        /// </summary>
        protected bool CanDeleteBeatMarkerCommandExecute(object param)
        {
            return true;
        }

        protected void DeleteAllBeatMarkersCommandExecute(object param)
        {
            // Returns without change when the beat detection license value is not positive.
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.BeatDetectionCount, true, true) <= 0)
            {
                return;
            }
            // The removal is recorded as its own undo step.
            RemoveAllBeatMarkers(true);
        }

        protected bool CanDeleteAllBeatMarkersCommandExecute(object param)
        {
            return CanRemoveAllBeatMarkers();
        }

        public void CreateBeatMarkCommandExecute(object param)
        {
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.BeatDetectionCount, true, true) <= 0)
            {
                return;
            }

            TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
            if (timeline != null)
            {
                long currentTime = timeline.CurrentTime;
                long clipStartTime = this.StartTime;
                // Converts the timeline playhead to a clip-relative position. Example: playhead
                // 1350, clip start 1000 gives 300.
                long clipTime = currentTime - clipStartTime;
                // A playhead at or before the clip start adds no marker.
                if (clipTime>0)
                {
                    // Markers set by hand use the RhythmDefined type.
                    AddBeatMarker(new Marker(ClipMarkerType.RhythmDefined, clipTime));
                }
            }
        }

        public bool CanCreateBeatMarkCommandExecute(object param)
        {            
            TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
            if (timeline != null)
            {
                // Narration clips never take beat markers.
                if (AudioBeatRuleHelper.IsInNarrationTrack(this.DataModel as AudioItem))
                {
                    return false;
                }
                long currentTime = timeline.CurrentTime;
                long clipStartTime = this.StartTime;
                long clipDuration = this.Duration;

                // The playhead must be strictly inside the clip; both the start and the end are
                // excluded.
                if (currentTime > clipStartTime && currentTime < (clipStartTime + clipDuration))
                {
                    // Refused when a valid displayed marker already sits at exactly the playhead
                    // time, so duplicates are not created there.
                    if((from marker in BeatMarkers
                        let timelineTime = clipStartTime + marker.Position
                        where (marker.IsValid && timelineTime == currentTime)
                        select marker).Count() > 0)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        public void AddBeatMarker(Marker marker)
        {
            if (marker == null)
            {
                return;
            }
            // The add is one undo step. The manager's CollectionChanged then runs
            // UpdateBeatMarkers, so the display refreshes with no explicit call.
            History.Start("Create Beat Marker");
            (_model as AudioItem).BeatMarkerManager.Add(marker);
            History.Commit();
        }

        public void RemoveBeatMarker(Marker marker)
        {
            if (marker == null)
            {
                return;
            }
            // Removal is one undo step and refreshes the display through the same collection
            // event.
            History.Start("remove Beat Marker");
            (_model as AudioItem).BeatMarkerManager.Remove(marker);
            History.Commit();
        }

        /// <summary>
        /// Pass false when the caller already holds an open History transaction and wants this
        /// clear to join it.
        /// </summary>
        public void RemoveAllBeatMarkers(bool withHistory = true)
        {
            if (withHistory)
            {
                History.Start("clear beat markers");
            }
            (_model as AudioItem).BeatMarkerManager.RemoveAll();
            if (withHistory)
            {
                History.Commit();
            }
        }

        public bool CanRemoveAllBeatMarkers()
        {
            // Defers to the manager to decide whether there is anything to clear.
            return (_model as AudioItem).BeatMarkerManager.CanRemoveAll();
        }

        public void ReadjustToBeatMarkers()
        {
            // Delegates to AudioBeatRuleHelper using this clip's AudioItem.
            AudioBeatRuleHelper.BeatDetectionReadjust(this.DataModel as AudioItem);
        }

        /// <summary>
        /// Get the current valid beat markers
        /// </summary>
        public System.Collections.Generic.IList<BeatMarkerViewModel> GetVisibleBeatMarkers()
        {
            // Returns a new list of the valid markers from the displayed set, so changing it does
            // not affect _beatMarkers.
            List<BeatMarkerViewModel> ret = new List<BeatMarkerViewModel>();
            foreach (BeatMarkerViewModel f in _beatMarkers)
            {
                if (f.IsValid)
                {
                    ret.Add(f);
                }
            }
            return ret;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The type check keeps the unsubscribe from running on a model that is not an
            // AudioItem; it undoes the subscription made in the constructor.
            if (_model != null && _model is AudioItem)
            {
                (_model as AudioItem).BeatMarkerManager.ReadOnlyMarkers.CollectionChanged -= BeatMarker_CollectionChanged;
            }
        }
        #endregion
    }
}
