/*
 * Pastes copied timeline items or keyframes, runs a few track-level commands, and reacts to
 * playback, movie-option, asset, property and timeline-action events. PasteItems is the entry
 * point for pasting. Pasting visual items opens a modal progress dialog, and that dialog's
 * SourceInitialized handler runs PasteVisualItems with the mode stored in _pasteMode, then queues
 * the dialog's closing. Keyframes are pasted directly into the selected items instead. Paste reads
 * the shared state _copyFormat, _copyItems, _copyKeyframes and CurrentTime, and each edit is
 * wrapped in an UndoHistory Start/Commit pair. Several commands do nothing when the
 * stack-operation license limit is zero or less.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel; 

using Ellemex.License;
using SelleVan.AssetsManager;
using SelleVan.Assets;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using static SelleVan.Common.AMCMethods;
using SelleVan.Editing;
using SelleVan.EditingUI;
using SelleVan.MovieOption.Interface;
using SelleVan.Movie.Interface;
using SelleVan.NVResources;
using SelleVan.Preview.Interface;

namespace SelleVan.EditingUI
{
    public partial class TimelineViewModel : TreeViewItemViewModel, IMagneticObject<long>, IMovieView
    {
        /// <summary>
        /// Copied items are cloned into their source tracks or into new ones at CurrentTime. Links
        /// between items, group IDs and cross-fade transitions are rebuilt among the clones rather
        /// than pointing back at the originals. In OverWrite mode every target is checked first, so
        /// a blocked paste returns before any undo unit is opened and leaves nothing to roll back.
        /// </summary>
        private void PasteVisualItems(TrackOperateMode mode)
        {
            # region License check
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.FunctionProjectStackOperation) <= 0)
                return;
            #endregion

            // Tracks that receive pasted items are removed from this list. In Insert mode only the
            // tracks left in it are shifted at the end.
            List<TrackViewModel> tracks = GetAllTracks();
            if (mode == TrackOperateMode.OverWrite)
            {
                foreach (var trackAndItems in _copyItems)
                {
                    // A copied entry whose track is no longer in the timeline is not checked here,
                    // because it is pasted into a new track later.
                    if (!tracks.Contains(trackAndItems.Key))
                        continue;
                    var track = trackAndItems.Key;
                    if (track.IsLocked)
                    {
                        _tlEventHelper.ForceForbiddenCursor();
                        return;
                    }
                    // Only the start point of each copied item is tested against existing items.
                    // For example, an existing item at 100 with duration 50 and a copied StartTime
                    // of 30 at CurrentTime 80 gives offset 110, which lies in [100, 150), so the
                    // paste is refused.
                    double offset = 0;
                    foreach (var item in trackAndItems.Value)
                    {
                        offset = CurrentTime + item.StartTime;
                        if (track.Children.Count(vItem => (vItem as VisualItemViewModel).StartTime <= offset 
                            && (vItem as VisualItemViewModel).Duration + (vItem as VisualItemViewModel).StartTime > offset) > 0)
                        {
                            EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(InfoFieldAction.ShowTip, new TipMessage(InfoFieldType.InfoField, new AutoTrimmedContent(EditViewModel.NoEmptyPositionTip, EditViewModel.NoEmptyPositionTipShort), 10)));
                            _tlEventHelper.ForceForbiddenCursor();
                            return;
                        }
                    }
                }
                // Reached only when every check passed. It hides any tip left over from an earlier
                // refused attempt.
                EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(InfoFieldAction.HideTip, new TipMessage(InfoFieldType.InfoField, null)));
            }
            // The undo unit opened here is committed at the end of the method, so the whole
            // multi-track paste undoes as one step.
            UndoHistory.Start("UndoUnit_Paste", () => EditingViewSolution.OnTimelineChanged());

            #region Paste

            // Entries are sorted by track index, and video tracks get 0.1 less so they come just
            // ahead of a non-video track with the same index. For example, a video track at index
            // 2 sorts at 1.9, before another track at 2.0. The audio handling below depends on
            // this order.
            var sortedCopyItems = _copyItems.OrderBy(kv => kv.Key.GetTrackIndex() + (kv.Key is VideoTrackViewModel ? -0.1 : 0)).ToList();
            // Span from the earliest copied start to the latest copied end over all tracks. For
            // example, items at 10–40 on one track and 25–70 on another give 70 − 10 = 60. Insert
            // mode shifts by this amount.
            long length = sortedCopyItems.Max(tr => tr.Value.Max(item => item.StartTime + item.Duration))
                        - sortedCopyItems.Min(tr2 => tr2.Value.Min(item => item.StartTime));

            // Maps an original linked SourceItem to its clone until the item it is linked to is
            // cloned as well. The two clones are then linked to each other and the entry is
            // removed. The map lives outside the track loop, so partners on different tracks are
            // matched too.
            Dictionary<SourceItem,SourceItem> pictureInTransList=new Dictionary<SourceItem,SourceItem>();
            // Each original GroupID maps to one fresh Guid for the whole paste. Items that shared
            // a group, even across tracks, share the new group, and that group is separate from
            // the originals.
            Dictionary<Guid, Guid> mapGroup = new Dictionary<Guid, Guid>();
                
            for (int trackIndex = 0; trackIndex < sortedCopyItems.Count; trackIndex++)
            {
                var visualItems = new List<VisualItem>();
                VisualItem pasteItem = null, copyItem;

                foreach (var cpItem in sortedCopyItems[trackIndex].Value)
                {
                    pasteItem = cpItem.Clone() as VisualItem;
                    if (cpItem is SourceItem && (cpItem as SourceItem).LinkedItem != null)
                    {
                        // The partner was cloned earlier, so the two clones are cross-linked. An
                        // original whose partner is never in the copy keeps its entry, and its
                        // clone's LinkedItem is left as the clone produced it.
                        if (pictureInTransList.ContainsKey((cpItem as SourceItem).LinkedItem))
                        {
                            (pasteItem as SourceItem).LinkedItem = pictureInTransList[(cpItem as SourceItem).LinkedItem];
                            pictureInTransList[(cpItem as SourceItem).LinkedItem].LinkedItem = pasteItem as SourceItem;
                            
                            pictureInTransList.Remove((cpItem as SourceItem).LinkedItem);
                        }
                        else
                        {
                            pictureInTransList.Add(cpItem as SourceItem, pasteItem as SourceItem);
                        }
                    }
                    visualItems.Add(pasteItem);
                }

                foreach (var item in visualItems)
				{
					// Items with no group type or an empty GroupID keep their value untouched.
					if (item.GroupType != ItemGroupType.None && item.GroupID != Guid.Empty)
					{
					    if (!mapGroup.ContainsKey(item.GroupID))
					    {
						    mapGroup.Add(item.GroupID,Guid.NewGuid());
						}
						item.GroupID = mapGroup[item.GroupID];
					}
                }
				
                // Copied and pasted lists are walked in parallel by index, which relies on
                // visualItems having been filled in copy order. A cross-fade fade-in is cloned
                // only when GetPrevousItem finds a source item ahead of the clone in the pasted
                // list. Its CrossItem is then pointed at that pasted neighbour.
                for (int i = 0; i < sortedCopyItems[trackIndex].Value.Count && i < visualItems.Count; i++)
                {
                    copyItem = sortedCopyItems[trackIndex].Value[i];
                    pasteItem = visualItems[i];
                    if (copyItem == null || pasteItem == null)
                        break;
                    var spasteItem = pasteItem as SourceItem;
                    var scopyItem = copyItem as SourceItem;
                    if (scopyItem != null && spasteItem != null)
                    {
                        if (scopyItem.FadeInTransition != null)
                        {
                            if (scopyItem.FadeInTransition.TransitionType == TransitionType.CrossFade)
                            {
                                var prevSItem = GetPrevousItem(visualItems, pasteItem) as SourceItem;
                                if (prevSItem != null)
                                {
                                    spasteItem.FadeInTransition = (scopyItem.FadeInTransition as
                                        VisualItem).Clone() as TransitionItem;
                                    spasteItem.FadeInTransition.CrossItem = prevSItem;
                                }
                            }
                        }  
                    }
                }


                #region Find appropriated track and insert/overwrite the items

                var allTracks = GetAllTracks();
                // The source track still exists, so items go back into it. Insert mode uses
                // ShiftInsert with the full span length, and other modes use InsertItems. Removing
                // the track from tracks keeps the final shift from moving it a second time.
                if (allTracks.Contains(sortedCopyItems[trackIndex].Key))
                {
                    if (mode == TrackOperateMode.Insert)
                        sortedCopyItems[trackIndex].Key.ShiftInsert(visualItems, CurrentTime, length);
                    else
                        sortedCopyItems[trackIndex].Key.InsertItems(visualItems, CurrentTime, mode);
                    tracks.Remove(sortedCopyItems[trackIndex].Key);
                }
                else
                {
                    // The source track is gone. A non-video entry that is related to an earlier
                    // entry in the sorted order goes into the top video track's audio track, which
                    // is made visible. Otherwise a new track is added for it.
                    var isVideoItem = sortedCopyItems[trackIndex].Key is VideoTrackViewModel;
                    bool isInserted = false;
                    //If there are also video and audio tracks in the copied tracks, the audio tracks of new tracks only could be paste with video track, to avoid open track.
                    //And audio could paste at independen track.
                    if (trackIndex > 0)
                    {
                        for (int i = 0; i < trackIndex; i++)
                        {
                            if (sortedCopyItems[trackIndex].Key.IsRelativeTrack(sortedCopyItems[i].Key) && !isVideoItem)
                            {
                                var audioTrack = TopVideoTrackViewModel.AudioTrack;
                                audioTrack.IsVisible = true;
                                audioTrack.InsertItems(visualItems, CurrentTime, mode);
                                isInserted = true;
                                break;
                            }
                        }
                    }

                    if (!isInserted)
                    {
                        // A new track is added. Video items go to TopVideoTrackViewModel, and
                        // other items go to the audio track of a video track picked by its
                        // position from the end of Children. That choice depends on where AddTrack
                        // places the new tracks.
                        AddTrack(isVideoItem, !isVideoItem);
                        TrackViewModel track;
                        if (!isVideoItem)
                            track = (Children[Children.Count - 3] as VideoTrackViewModel).AudioTrack;
                        else
                            track = TopVideoTrackViewModel;
                        track.InsertItems(visualItems, CurrentTime, mode);
                    }
                }

                #endregion
            }
            // Insert mode moves every track that received nothing by the same span, so content
            // after CurrentTime stays aligned across the timeline.
            if (mode == TrackOperateMode.Insert)
            {
                foreach (var t in tracks)
                    t.ShiftTrack(CurrentTime, length);
            }

            #endregion

            _leftCopyTime = 0;
            UndoHistory.Commit();
        }

        /// <summary>
        /// Both fields are non-null only while a paste dialog is open. ShowProgressDialog uses
        /// _progressDialog to ignore a second request during that time.
        /// </summary>
        ProgressEventViewModel<int> _progressViewModel = null;
        ProgressDlg _progressDialog = null;

        /// <summary>
        /// ShowDialog blocks until the dialog closes. The paste itself runs in the
        /// SourceInitialized handler on the UI thread, once the window handle exists. The bar is
        /// indeterminate and cannot be cancelled because no progress is reported.
        /// </summary>
        private void ShowProgressDialog()
        {
            if (_progressDialog == null)
            {
                _progressViewModel = new ProgressEventViewModel<int>(0, 100)
                {
                    IsCancelEnabled = false,
                    IsIndeterminate = true
                };
                _progressDialog = new ProgressDlg(null)
                {
                    DataContext = _progressViewModel,
                    IsFinished = false,
                };
                _progressDialog.SourceInitialized += _progressDialog_SourceInitialized;
                _progressDialog.ShowDialog();
            }
        }

        /// <summary>
        /// AddingAsynItemCount is raised only for the length of the paste. Closing is queued at
        /// Background priority, so it runs after pending higher-priority dispatcher work. The
        /// fields are then cleared so the next paste builds a new dialog.
        /// </summary>
        private void _progressDialog_SourceInitialized(object sender, EventArgs e)
        {
            AddingAsynItemCount++;
            this.PasteVisualItems(_pasteMode);
            AddingAsynItemCount--;

            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
                {
                    if (_progressDialog != null)
                    {
                        _progressDialog.IsFinished = true;
                        _progressDialog.Close();
                    }
                    _progressDialog = null;
                    _progressViewModel = null;
                }));
        }

        /// <summary>
        /// Has the BackgroundWorker DoWork signature, but it only queues a close of any open
        /// progress dialog on the application dispatcher. Failures while queuing are written to the
        /// console, and "complete" is printed in every case.
        /// </summary>
        private void InitializeTemplateDialog(object sender, EventArgs e)
        {
            try
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (_progressDialog != null)
                    {
                        _progressDialog.IsFinished = true;
                        _progressDialog.Close();
                    }
                }));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                Console.WriteLine("complete");
            }
        }

        /// <summary>
        /// Detaches both handlers from the finished worker, so running the same worker again does
        /// not stack duplicate subscriptions.
        /// </summary>
        private void InitializeTemplateDialogCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (worker != null)
            {
                worker.DoWork -= InitializeTemplateDialog;
                worker.RunWorkerCompleted -= InitializeTemplateDialogCompleted;
            }
        }

        /// <summary>
        /// _copyFormat chooses the path. Visual items go through the progress dialog, and the mode
        /// is stored first because the dialog handler reads it. Any other format pastes keyframes
        /// here under their own undo unit.
        /// </summary>
        public void PasteItems(TrackOperateMode mode)
        {
            if (_copyFormat == CopyFormat.VisualItem)
            {
                _pasteMode = mode;
                ShowProgressDialog();
                return;
            }
            #region Paste KeyFrames

            UndoHistory.Start("UndoUnit_PasteKeyFrames", () => EditingViewSolution.OnTimelineChanged());
            // The selection is copied into a list first, so changes made while pasting do not
            // affect the enumeration. Items that are neither source nor effect view models are
            // skipped.
            foreach (var item in SelectItems.ToList())
            {
                if (item is SourceItemViewModel)
                    (item as SourceItemViewModel).PasteKeyFrams(_copyKeyframes);
                else if (item is EffectItemViewModel)
                    (item as EffectItemViewModel).PasteKeyFrams(_copyKeyframes);
            }
            UndoHistory.Commit();

            #endregion
        }

        public void RemoveEmptyTrack()
        {
            # region License Check
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.FunctionProjectStackOperation) <= 0)
                return;
            #endregion License

            // The undo unit has no change callback, unlike the paste units.
            UndoHistory.Start("Remove empty track");
            _model.RemoveEmptyTracks();
            UndoHistory.Commit();
        }

        public void NotifyLockEnabled()
        {
            _model.NotifyLockEnabled();
        }

        public void LockTrackForMultiExport(bool locked)
        {
            # region License Check
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.FunctionProjectStackOperation) <= 0)
                return;
            #endregion License

            _model.LockTrackForMultiExport(locked);
        }

        /// <summary>
        /// Each marker sits at the vertical middle of its track, less 2. For example, a top offset
        /// of 100 and a bottom offset of 140 give 118. A null list shows the line with no markers.
        /// </summary>
        internal void UpdateDraggingline(double positon, List<TrackViewModel> arrowTracks)
        {
            var visiblePositionList = arrowTracks != null ? arrowTracks.Select(track => (track.TopOffset + track.BottomOffset) / 2 - 2).ToList() : new List<double>();
            TimelineEventHelper.UpdateDraggingLine(positon, visiblePositionList);
            IsInsertLineVisible = true;
        }

        /// <summary>
        /// Commands are unregistered on every call. The detach steps run only when the sender is a
        /// FrameworkElement and the view is still marked loaded, and clearing _isLoaded prevents a
        /// second detach. The local timelineCtrl hides the field, so the detach calls still reach
        /// the sender after the field is cleared.
        /// </summary>
        private void OnTimelineUnLoaded(object sender)
        {
            UnRegisterCommand();
            FrameworkElement timelineCtrl = sender as FrameworkElement;
            if (timelineCtrl != null && _isLoaded)
            {
                _isLoaded = false;
                this.timelineCtrl = null;

                DetachViewportMirror(_timelineScrollViewer);
                _timelineScrollViewer = null;
                _toolGroup = null;
                if (TimelineEventHelper != null)
                {
                    TimelineEventHelper.DetachUIEvent(timelineCtrl);
                    TimelineEventHelper = null;
                }
                if (_tbHelper != null)
                {
                    _tbHelper.DetachUIEvent(timelineCtrl.FindName("TimeBarContainer") as FrameworkElement);
                    _tbHelper = null;
                }               
                
            }
            // Runs whether or not the detach steps ran.
            SetTransDurationViewModel.Close();

        }

        #region Play events handler

        /// <summary>
        /// A Stopped event changes nothing here. For the other three states, _playingSeek stays
        /// true only while CurrentTime is being moved to the playback position.
        /// </summary>
        private void HandlePlaybackTimeChangedAction(PlaybackTimeChangedEventArgs arg)
        {
            PlaybackState state=arg.State;
            switch (state)
            {
                case PlaybackState.Stopped:
                    {
                        break;
                    }
                //Enable moving time cursor
                case PlaybackState.Playing:
                case PlaybackState.Recording:
                case PlaybackState.Paused:
                    {
                        _playingSeek = true;
                        // Chapter marker status is refreshed once per state transition, not on
                        // every time tick.
                        if (_playbackState != arg.State)
                        {
                            _playbackState = arg.State;
                            UpdateChapterMarkerStatus();
                        }
                        if (arg.Position != CurrentTime)
                        {
                            CurrentTime = arg.Position;
                            if (TimelineEventHelper != null)
                            {
                                // During playback the timeline scrolls along with the cursor. When
                                // recording or paused, it only scrolls as much as needed to keep
                                // the cursor visible.
                                if(arg.State==PlaybackState.Playing)
                                    TimelineEventHelper.ScrollTimelineWhenPlaying();
                                else
                                    TimelineEventHelper.ScrollKeepTimeCursorVisible();
                            }
                        }
                        _playingSeek = false;
                    }
                break;
                default:
                break;
            }           
        }
        #endregion


        void HandleMovieOptionChangedEvent(MovieOptionChangedEventArgs args)
        {
            long currentTime = CurrentTime;
            // Nothing happens unless at least one of aspect ratio, resolution, frame rate or audio
            // channel actually changed.
            if (args.OldSetting.AspectRatio != args.NewSetting.AspectRatio
                || args.OldSetting.Resolution != args.NewSetting.Resolution
                || args.OldSetting.FrameRate != args.NewSetting.FrameRate
                || args.OldSetting.AudioChannel != args.NewSetting.AudioChannel)
            {
                if (args.NewSetting.FrameRate != args.OldSetting.FrameRate)
                {
                    // The current position is converted with the old rate, then converted back
                    // with the new FrameRate once items, current time and chapters are updated.
                    // Finally it is clamped so it never exceeds Duration.
                    currentTime = RefTime.FrameCountToDuration(CurrentTime, args.OldSetting.FrameRate.DoubleValue);
                    DataModel.UpdateItemsFrameRate(args.OldSetting.FrameRate.DoubleValue, args.NewSetting.FrameRate.DoubleValue);
                    UpdateCurrentTime(args.OldSetting.FrameRate.DoubleValue, args.NewSetting.FrameRate.DoubleValue);
                    DataModel.ChapterManager.UpdateMarkAndChapters(args.OldSetting.FrameRate, args.NewSetting.FrameRate);
                    OnPropertyChanged("FrameRate");
                    currentTime = RefTime.DurationToFrameCount(currentTime, FrameRate);
                    currentTime = currentTime > Duration ? Duration : currentTime;
                }
                if (args.NewSetting.AspectRatio != args.OldSetting.AspectRatio)
                {
                    OnPropertyChanged("AspectRatioValue");
                }
                if (args.NewSetting.Resolution != args.OldSetting.Resolution)
                {
                    OnPropertyChanged("Is4KResolution");
                }
                if (args.NewSetting.AudioChannel != args.OldSetting.AudioChannel)
                {
                    // An audio channel change changes no item, so the project is marked modified
                    // directly and undo state listeners are notified.
                    DataModel.IsModified = true;
                    ExpressFunc.OnEditingUndoChanged();
                }
                EditingViewSolution.OnTimelineChanged();

                // Other modules are told about the time change only when the recomputed position
                // differs from CurrentTime, and the event carries both values.
                if (currentTime != CurrentTime)
                {
                    //Notify other Module, CurrentTime is Changed.
                    EditingSolution.GetEvent<MovieTimeShowChangedEvent>().Publish(new MovieTimeShowChangedEventArgs(CurrentTime, currentTime));
                }
            }
        }

        private void HandleAssetDeleteEvent(AssetDeleteEventArgs args)
        {
            // Items are removed from the model only when the asset resources are released. Every
            // deleted ID is still checked for missing assets afterwards.
            if (args.DeletedActions == AssetDeleteActions.ReleaseAssetResource)
            {
                DataModel.RemoveItemsByAssetID(args.AssetIdList);
            }
            foreach(var assetID in args.AssetIdList)
            {
                VerifyItemsAssetExistence(assetID);
            }
        }

        private void HandleAssetChangedEvent(AssetChangedEventArgs args)
        {
            VerifyItemsAssetExistence(args.NewMedia.ID);
        }
        #region Speed 

        /// <summary>
        /// Reacts only to fast/slow-motion effects. Changing records the position, sets
        /// _isSpeedChanging and clears the preview selection. ChangeCompleted clears the flag and
        /// applies the overwrite. The deferral stage may warn the user about overwriting
        /// picture-in-picture content.
        /// </summary>
        private void HandlePropertyChangedEvent(PropertyValueChangeEventArgs args)
        {
            if (args.State == ChangeStateAction.Changing)
            {
                var effect = args.EffectItem as EffectItem;
                if (effect != null && EffectGuids.IsFastSlowMotion(effect.NeeGuid))
                {
                    _speedChangingPosition = CurrentTime;
                    _isSpeedChanging = true;
                    EditingViewSolution.PreivewView.ClearPreviewSelection();
                }
                
            }
            else if (args.State == ChangeStateAction.ChangeCompleted)
            {
                var effect = args.EffectItem as EffectItem;
                if (effect != null && EffectGuids.IsFastSlowMotion(effect.NeeGuid))
                {
                    _isSpeedChanging = false;
                    TimelineHelper.Overwrite(effect);
                }
            }
            else if (args.State == ChangeStateAction.ChangeCompletedDeferral)
            {
                if (!EditingSolution.Configuration.ConfirmDialog.OverwritePip)
                {
                    var effect = args.EffectItem as EffectItem;
                    if (effect != null && EffectGuids.IsFastSlowMotion(effect.NeeGuid))
                    {
                        if (TimelineHelper.IsOverwriteToPip(effect))
                        {
                            // The flag keeps a second warning from opening while the modal one is
                            // still showing.
                            if(!isOverwritePipDlgShowing)
                            {
                                isOverwritePipDlgShowing=true;
                                TimelineViewModel.ShowOverwritePipDlg();
                                isOverwritePipDlgShowing=false;
                            }
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once if the user already chose never to see it again. The checkbox value is
        /// read only after MessageBox.Show returns. Children[1] is the checkbox because it was
        /// added second.
        /// </summary>
        private static void ShowOverwritePipDlg()
        {
            if (EditingSolution.Configuration.ConfirmDialog.OverwritePip)
                return;
            var spMessageBox = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(20, 0, 0, 0) };
            spMessageBox.Children.Add(new TextBlock()
            {
                Text = Strings.EditingUIMessageOverwritePip,
                TextWrapping = TextWrapping.Wrap
            });
            spMessageBox.Children.Add(new CheckBox()
            {
                Content = Strings.GetString("EditingUI.NeverDisplayAgain"),
                Name = "NeverShowAgain",
                IsChecked = false,
                Margin = new Thickness(0, 20, 0, 0)
            });
            MessageBox.Show(spMessageBox,null,MessageBoxButtons.OK,MessageBoxImage.Warning);
            var neverShowAgain = spMessageBox.Children[1] as CheckBox;
            // IsChecked is null only in a three-state box, so the saved setting is the checkbox's
            // final value, and an unchecked box stores false.
            if (neverShowAgain.IsChecked != null)
            {
                EditingSolution.Configuration.ConfirmDialog.OverwritePip = neverShowAgain.IsChecked.Value;
                EditingSolution.Configuration.Save();
            }
        }

        #endregion

        private void HandleTimelineActionEvent(TimelineActionEventArgs args)
        {
            if (args != null)
            {
                // Most actions pass a VisualItem, but EffectAdded passes a view model, which is
                // cast separately below.
                VisualItem viewTagetItem = args.Parameter as VisualItem;
                switch (args.TimelineAction)
                {
                    case TimelineAction.AttributeModified:
                        if (viewTagetItem != null)
                        {
                            var itemViewModel = FindVisualItemViewModel(viewTagetItem);
                            if (itemViewModel != null)
                            {
                                SetSelector(itemViewModel);
                            }
                        }
                        break;

                    case TimelineAction.EffectAdded:
                        var effectItem = args.Parameter as EffectItemViewModel;
                        if (effectItem != null)
                            SetSelector(effectItem);
                        break;

                    case TimelineAction.AssetChanged:
                        if (viewTagetItem != null)
                        {
                            // Every image on the changed item's parent video track is given that
                            // item's duration.
                            var videoTrack = ((DataNode)viewTagetItem).FindParent<VideoTrack>();
                            videoTrack.SetDurationForAllImage(viewTagetItem.Duration);            
                        }
                        break;

                    case TimelineAction.AddFadeInTransition:
                     var  fadeTransition = viewTagetItem as TransitionItem;
                        if (fadeTransition != null)
                        {
                            var track=fadeTransition.FindParent<Track>();
                            track.ApplyTransition(ApplyTransitionType.FadeIn,fadeTransition);
                        }
                     break;
                       
                    case TimelineAction.AddFadeOutTransition:
                        var fadeOutTrans = viewTagetItem as TransitionItem;
                        if (fadeOutTrans != null)
                        {                          
                            var track = fadeOutTrans.FindParent<Track>();
                            track.ApplyTransition(ApplyTransitionType.FadeOut, fadeOutTrans);
                        }
                        break;

                    case TimelineAction.ShowAudioWave:
                        if(_tlEventHelper!=null)
                            _tlEventHelper.DrawWaveform();
                        break;
                    default:
                        break;
                }
            }
        }

        private VisualItemViewModel FindVisualItemViewModel(VisualItem item)
        {
            if (item == null)
                return null;
            // SingleOrDefault expects at most one view model per data item and throws if several
            // wrap the same one. A null item gives null.
            return AllTrackItems.SingleOrDefault(itemVM => itemVM.DataModel == item);
        }

        private void ChangeTrackHeight(TrackHeight height)
        {
            // Only visual and audio tracks follow the new height, and other track types keep their
            // own.
            Height = height;
            foreach (TrackViewModel child in Children)
            {
                if (child.Type == TrackType.Visual || child.Type == TrackType.Audio)
                    child.Height = height;
            }
        }

        public void SetCurrentTime(long currentTime)
        {
            CurrentTime = currentTime;
        }

        # region Set Selected Items Label
        /// <summary>
        /// Returns the Label2 brush shared by all selected labelable items. Items with no label are
        /// skipped. Any two brushes that are not Equals give null, and so does a selection with no
        /// labels at all.
        /// </summary>
        internal System.Windows.Media.Brush GetSelectedLabel()
        {
            Brush brush = null;
            foreach (var item in SelectItems)
            {
                if (item is ILabelable)
                {
                    var temp = (item as ILabelable).Label2;
                    if (temp == null)
                        continue;
                    if (brush == null)
                    {
                        brush = temp;
                        continue;
                    }
                    else if(!brush.Equals(temp))
                    {
                        return null;
                    }
                }
            }
            return brush;
        }

        # endregion

        # region Set Selected Items Duration

        public bool CanSetDuration()
        {
            // An empty or null selection cannot have its duration set. Each selected item needs at
            // least one flag from the allowed set, so an item whose AssetType is only Audio gives
            // None and makes the result false.
            if (SelectItems == null || SelectItems.Count <= 0)
                return false;
            foreach (var item in SelectItems)
            {
                if ((item.AssetType & GetDurationSettingTypes()) == AssetType.None)
                {
                    return false;
                }
            }
            return true;
        }

        private static AssetType GetDurationSettingTypes()
        {
            return AssetType.Video | AssetType.Image | AssetType.Text | AssetType.Transition;
        }

        /// <summary>
        /// Only items whose model is a SourceItem are passed to the dialog. Settings are applied
        /// only when the dialog returns true, and the view model is disposed by the using block in
        /// either case.
        /// </summary>
        public void TrySetDuration()
        {
            # region License Check
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.FunctionProjectStackOperation) <= 0)
                return;
            #endregion License

            var sourceItems = SelectItems.Where(item => item.DataModel is SourceItem)
                                                            .Select(item => item.DataModel as SourceItem);
            using (DurationSettingViewModel vm = new DurationSettingViewModel(UndoHistory, FrameRate, Duration, sourceItems, true))
            {
                SetDurationDlg dlg = new SetDurationDlg()
                {
                    DataContext = vm
                };
                bool? result = dlg.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    vm.ApplySettings();
                }
            }
        }

        #endregion

        #region Set Same Transition

        private bool IsCanSetTransitionForAll()
        {
            // Allowed only when exactly one item is selected and it is a transition.
            if (SelectItems != null && SelectItems.Count == 1 && SelectItems[0] is TransitionItemViewModel)
                return true;
            return false;
        }

        private void SetTransitionForAll()
        {
            # region License Check
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.FunctionProjectStackOperation) <= 0)
                return;
            #endregion License

            // The undo unit is opened only after the check passes, so Start and Commit stay
            // paired. The selected transition is applied as a fade-in through its parent track.
            if (IsCanSetTransitionForAll())
            {
                UndoHistory.Start("SetTransitionForAll", () => EditingViewSolution.OnTimelineChanged());
                var model = (SelectItems[0] as TransitionItemViewModel).DataModel as TransitionItem;
                if (model != null)
                {
                    var track = model.FindParent<Track>();
                    track.ApplyTransition(ApplyTransitionType.FadeIn, model);
                }
                UndoHistory.Commit();
            }
        }

        #endregion

        #region Set AudioItem Fade In

        /// <summary>
        /// True as soon as any selected audio item can fade in, so a mixed selection qualifies.
        /// </summary>
        private bool IsCanDoSelectedAudioFadeIn()
        {
            if (SelectItems != null && SelectItems.Count > 0)
			{
                foreach (var item in SelectItems)
                {
                    AudioItemViewModel audio = item as AudioItemViewModel;
                    if (audio != null && audio.IsCanDoFadeIn())
                        return true;
                }
			}
            return false;
        }

        #endregion
    }
}
