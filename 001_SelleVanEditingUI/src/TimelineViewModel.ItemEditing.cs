/*
 * Handles item-level editing on the timeline: ungrouping, nudging selected items, deleting items,
 * effects or keyframes, black-bar removal, pre-trim, pairing linked video and audio view-models,
 * adding narration, and cycling track heights. Most edit entry points first read a license
 * limitation value and return early when it is zero or less. They then wrap their changes in an
 * UndoHistory.Start/Commit pair, passing EditingViewSolution.OnTimelineChanged, so that each user
 * action becomes one undo unit. SelectItems is the shared selection that most of these methods
 * read. Tracks come from Children, and a video track may carry an attached AudioTrack. Loading the
 * control registers commands and attaches UI helpers, and UnRegisterCommand removes the
 * registrations keyed by this instance's hash code.
 */
using Ellemex.License;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using SelleVan.Assets;
using SelleVan.Utilities.UndoRedo;
using SelleVan.Assets.Interface;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The view-model of timeline
    /// </summary>
    public partial class TimelineViewModel : TreeViewItemViewModel, IMagneticObject<long>, IMovieView
    {
		#region Command Register
		/// <summary>
		/// Removes this view-model's handler from each timeline command and from the time-stretch
		/// command. Each removal is keyed by this.GetHashCode(), the value that identifies this
		/// instance's registration among other registrants of the same command.
		/// </summary>
		private void UnRegisterCommand()
		{
			TimelineCommands.RemoveEmptyTrackCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.UndoRidBlackBarsCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.RidBlackBarsMasterCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.RidBlackBarsCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.PreTrimCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.UnGroupCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.CopyItemsCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.CutItemsCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.PasteItemsCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.DeleteItemsCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SelectAllCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SelectNothingCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SetMarkInCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SetMarkOutCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SelectCutterCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SelectSlipCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SelectRollCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SelectStandardToolCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SelectRectangularMarqueeCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SelectMagnetCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SwitchTimelineViewCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.ZoomInCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.ZoomOutCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SetZoomCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.FullScaleCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.ChangeTrackHeightCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.AddTrackCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.AddMarkerCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.RemoveMarkerCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.RemoveCurrentTimeMarkerCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.ClearAllMarkersCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.GoToNextMarkerCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.GoToPrevMarkerCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.RenameMarkerCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.EnableWorkSpaceCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.AddOrRemoveMarkerCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.TrackDownCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.TrackUpCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.MoveLeftCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.MoveRightCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SelectLeftSideCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SelectRightSideCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SelectUpSideCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SelectDownSideCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.SetTransitionForAllClipsCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.FadeInCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.FadeOutCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.DelecteAllEffectsCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.ShowWaveFormCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.FitSlideshowToMusicCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.FitMusicToSlideshowCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.RemoveAllBeatRhythmMarkersCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.ReadjustToRhythmCommand.UnregisterCommand(this.GetHashCode());
			TimelineCommands.AddNewRhythmMarkerCommand.UnregisterCommand(this.GetHashCode());
			// This command belongs to GeneralCommands rather than TimelineCommands, but it is
			// unregistered together with the timeline commands.
			GeneralCommands.OpenTimeStretchCommand.UnregisterCommand(this.GetHashCode());
		}
		#endregion
		#region Unit Operation execute

		/// <summary>
		/// Public-facing ungroup: checks the license limit, runs UnGroupInternal inside its own
		/// undo unit, then announces the change.
		/// </summary>
		private void UnGroup(VisualItem unGroupItem)
        {
            // A limitation value of zero or less blocks the edit before any undo unit is opened,
            // so nothing is recorded.
            if(LicenseHelper.GetLimitationValue(LicenseLimitationId.TimelineMax, false, true) <= 0)
            {
                return;
            }
            // The unit is opened before any group flag is reset, so the flag resets and
            // placeholder replacements all revert as one step.
            UndoHistory.Start("Undo_Unit_UnGroup", EditingViewSolution.OnTimelineChanged);
            UnGroupInternal(unGroupItem);
            
            UndoHistory.Commit();
            // The PostInsert event is published only after Commit, so listeners see the committed
            // timeline.
            EditingSolution.GetEvent<TimelineActionEvent>().Publish(new TimelineActionEventArgs(TimelineAction.PostInsert));
        }
		/// <summary>
		/// Clears grouping on every item in every track that shares the given item's GroupID,
		/// including the item itself. It opens no undo unit of its own, so callers must wrap it. A
		/// null item, or one whose GroupType is None, returns without scanning.
		/// </summary>
		internal void UnGroupInternal(VisualItem unGroupedItem)
        {
            if (unGroupedItem == null)
                return; 
            var id = unGroupedItem.GroupID;
            if (unGroupedItem.GroupType == ItemGroupType.None)
                return;

            foreach(TrackViewModel item in this.Children)
            {
                // Iterates a copy of the track's children, so that replacing a placeholder below
                // cannot invalidate the enumeration. The foreach cast requires every track child
                // to be a VisualItemViewModel.
                foreach(VisualItemViewModel groupItem in new List<TreeViewItemViewModel>(item.Children))
                {
                    if(((VisualItemViewModel)groupItem).GroupID == id)
                    {
                        ((VisualItemViewModel)groupItem).GroupType = ItemGroupType.None;
                        ((VisualItemViewModel)groupItem).GroupID = Guid.Empty;
                        // MenuActions is emptied for each ungrouped item that has one; a null list
                        // is left as it is.
                        if(((VisualItemViewModel)groupItem).MenuActions != null)
                        {
                            ((VisualItemViewModel)groupItem).MenuActions.Clear();
                        }
                        // The linked partner of a video item is also reset, even though it is not
                        // matched against the group id itself.
                        if(groupItem is VideoItemViewModel && ((VideoItemViewModel)groupItem).LinkedItem != null)
                        {
                            ((VideoItemViewModel)groupItem).LinkedItem.GroupID = Guid.Empty;
                            ((VideoItemViewModel)groupItem).LinkedItem.GroupType = ItemGroupType.None;
                        }
                        // A placeholder whose number is hidden and whose data model has no
                        // ProxyItem is swapped for a real visual item built from its AssetID. Any
                        // other placeholder stays in place, only losing its group data.
                        if (groupItem is PlaceHolderViewModel)
                        {
                            var track = groupItem.Parent as TrackViewModel;
                            
                            var ph = groupItem as PlaceHolderViewModel;
                            // The cast to PlaceholderItem requires a PlaceHolderViewModel's
                            // DataModel to be of that type.
                            if (track != null && ph.IsShowNumber == Visibility.Hidden && ((PlaceholderItem)groupItem.DataModel).ProxyItem == null)
                            {
                                track.ReplaceItem(groupItem.DataModel, TimelineHelper.CreateVisualItemFromAssetID(groupItem.DataModel.AssetID), false);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// True only when at least two items are selected and the first selected item has GroupType
        /// Copy. Only the first item is inspected, so the group types of the others do not matter.
        /// </summary>
        private bool IsUnGroupEnable()
        {
            if ((SelectItems.Count >= 2) && (SelectItems[0].GroupType == ItemGroupType.Copy))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the one selected item. A selection of exactly two items also counts as one when
        /// it is a video item plus the audio item that the video item links to; in that case the
        /// video item is returned. Any other selection returns null. Example: a clip's video and
        /// its linked audio yields the video item, while two unrelated clips yield null.
        /// </summary>
        public VisualItemViewModel GetOnlySelectedItem()
        {
            if (this.SelectItems.Count == 1)
            {
                return this.SelectItems[0];
            }
            else if (this.SelectItems.Count == 2)
            {
                VideoItemViewModel videoItem = null;
                AudioItemViewModel audioItem = null;
                foreach (VisualItemViewModel item in this.SelectItems)
                {
                    // Each variable is filled only once, by the first item of its type. Two video
                    // items therefore leave audioItem null, and the result is null.
                    if (videoItem == null)
                    {
                        videoItem = item as VideoItemViewModel;
                    }
                    if (audioItem == null)
                    {
                        audioItem = item as AudioItemViewModel;
                    }
                }
                // The link is checked only from the video side, through videoItem.LinkedItem.
                if (videoItem != null && audioItem != null && videoItem.LinkedItem == audioItem)
                {
                    return videoItem;
                }
            }
            return null;
        }
        #endregion

        public SaveTemplateDialog TemplateDlg
        {
            get { return _templateDlg; }
        }

        public bool IsCopyTemplate
        {
            get { return _isCopyTemplate; }
        }

        
        /// <summary>
        ///  This function is designed to Loading timeline event.
        /// </summary>
        /// <param name="sender">Dependency property-able window containing the Timeline.</param>
        /// <remarks>Because in WPF, unloading does not happen in certain cases when a window closes, this function is designed to add time bar event.</remarks>
        private void OnTimelineLoaded(object sender)
        {
			// Runs on every call, outside the _isLoaded guard, as does the assignment of
			// timelineCtrl that follows.
			RegisterCommand();
            FrameworkElement element = sender as FrameworkElement;
            this.timelineCtrl = element;
            // The _isLoaded guard ensures that the event helpers are built and attached only once
            // per view-model, even if load fires again without an unload in between.
            if (element != null && !this._isLoaded)//be sure that unloading event does not happen 
            {
                this._isLoaded = true;

                TimelineEventHelper = new TimelineEventHelper(sender as FrameworkElement, this);
                // Both helpers look up the element named TimeBarContainer. If the name is not
                // found, FindName returns null and the as-cast passes null on.
                this._tbHelper = new TimeBarEventHelper(element.FindName("TimeBarContainer") as FrameworkElement, this);
                TimelineEventHelper.AttachUIEvent(element);
                _tbHelper.AttachUIEvent(element.FindName("TimeBarContainer") as FrameworkElement);

                // FindChildByName searches below the control for the track scroll viewer, and the
                // result is handed to AttachViewportMirror as it is.
                _timelineScrollViewer = element.FindChildByName("Timeline_ContentTrackScrollViewer") as ScrollViewer;
                this.AttachViewportMirror(_timelineScrollViewer); 

                // The magnet tool starts out selected on first load.
                _isMagnetSelected = true;
                _toolGroup = element.FindName("ToolGroupBox") as ToolGroupBox;

                // Once the UI is attached, the timeline-wide Height is reconciled with the heights
                // of the loaded tracks.
                UpdateTrackHeightStatus();
            }
        }

        /// <summary>
        /// If the height status of all tracks are not uniform, set the "Height" property to "HeightAuto"
        /// </summary>
        private void UpdateTrackHeightStatus()
        {
            // Only Digital and Music tracks, and their RelativeTrack, are considered. The check
            // starts from _height. The first track that differs sets the status to its own height.
            // A second differing track, or a relative track that differs from the current status,
            // yields HeightAuto and stops the scan. Example: _height M with tracks S, S gives S,
            // so Height and TrackHeight both become S. Tracks S, XL give HeightAuto. If every
            // track matches _height, nothing is assigned.
            TrackHeight status = _height;
            bool hasChanged = false;
            foreach (TrackViewModel track in Children)
            {
                if ((track.Type != TrackType.Digital) && (track.Type != TrackType.Music))
                {
                    continue;
                }
                if (track.Height != status)
                {
                    if (!hasChanged)
                    {
                        // first time
                        hasChanged = true;
                        status = track.Height;
                    }
                    else
                    {
                        // second time
                        hasChanged = true;
                        status = TrackHeight.HeightAuto;
                        break;
                    }
                }
                // The relative track is compared against the status as it stands now, which may
                // already have been switched to the first differing height.
                if ((track.RelativeTrack != null) && (track.RelativeTrack.Height != status))
                {
                    hasChanged = true;
                    status = TrackHeight.HeightAuto;
                    break;
                }
            }
            if (hasChanged)
            {
                Height = status;
                // TrackHeight is set only when the heights are uniform; in the mixed case only
                // Height records HeightAuto.
                if (status != TrackHeight.HeightAuto)
                {
                    TrackHeight = status;
                }
            }
        }

        internal void SyncZoomRatio()
        {
            // Stores the current Zoom on the model, and InitZoomRatio later reads it back.
            _model.ZoomRatio = this.Zoom;
        }

        internal void InitZoomRatio()
        {
            // isInitZoom is true only while this method sets ZoomBarValue, so code that reads the
            // flag can tell this restore from other zoom changes.
            isInitZoom = true;
            
            // A stored ratio in (0, 1] maps to the log2 bar scale, for example 0.25 gives -2 and 1
            // gives 0. Any other value, such as 0, puts the bar at MinZoom + 1 and then fits the
            // movie to the view.
            if ((_model.ZoomRatio > 0) && (_model.ZoomRatio <= 1))
                this.ZoomBarValue = Math.Log(_model.ZoomRatio,2);
            else
            {
                this.ZoomBarValue = MinZoom + 1;
                this.TimelineEventHelper.ZoomToView();
            }
            isInitZoom = false;
        }

        /// <summary>
        /// Nudges each selected item 1 StartTime unit earlier. Items at 0, and items without a
        /// parent track, stay where they are. The undo unit is opened even when no item ends up
        /// moving.
        /// </summary>
        internal void MoveSelectItemsLeft()
        {
            if (SelectItems.Count <= 0)
            {
                return;
            }

            UndoHistory.Start("UndoUnit_Move selected Items left", EditingViewSolution.OnTimelineChanged);

            // Earliest items go first, so a selected item moving left frees room for the selected
            // item that follows it on the same track.
            IEnumerable<VisualItemViewModel> newItems = SelectItems.OrderBy(v => v.StartTime);

            foreach (VisualItemViewModel item in newItems)
            {
                if (item.StartTime > 0)
                {
                    TrackViewModel trackViewModel = item.ParentTrack;
                    if (trackViewModel != null)
                    {
                        VisualItem visualItem = trackViewModel.DataModel.GetPreviousItem(item.DataModel);
                        // The item moves only if the previous item ends strictly before it starts.
                        // Example: the previous item starts at 50 with duration 50 and ends at
                        // 100. An item at 101 moves to 100 and then touches it; an item at 100
                        // stays.
                        if (visualItem == null || (visualItem.StartTime + visualItem.Duration < item.StartTime))
                        {
                            item.StartTime = item.StartTime - 1;
                        }
                    }
                }
            }

            UndoHistory.Commit();
        }

        /// <summary>
        /// Mirror of the left nudge: each selected item gains 1 in StartTime when the next item on
        /// its track starts strictly after the item's end. No upper bound is checked.
        /// </summary>
        internal void MoveSelectItemsRight()
        {
            if (SelectItems.Count <= 0)
            {
                return;
            }

            UndoHistory.Start("UndoUnit_Move selected Items right", EditingViewSolution.OnTimelineChanged);

            // Latest items go first, so the last item on a track moves before the item just ahead
            // of it needs the space.
            IEnumerable<VisualItemViewModel> newItems = SelectItems.OrderByDescending(v => v.StartTime);

            foreach (VisualItemViewModel item in newItems)
            {
                TrackViewModel trackViewModel = item.ParentTrack;
                if(trackViewModel != null)
                {
                    VisualItem visualItem = trackViewModel.DataModel.GetNextItem(item.DataModel);
                    // Example: an item at 0 with duration 100 ends at 100. If the next item starts
                    // at 101, this item moves to 1; if the next item starts at 100, it stays.
                    if (visualItem == null || (visualItem.StartTime > item.StartTime + item.Duration))
                    {
                        item.StartTime = item.StartTime + 1;
                    }
                }
            }

            UndoHistory.Commit();
        }
        
        private void SelectItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the selection collection, whatever its kind, publishes a
            // selection-changed event with both arguments null.
            EditingSolution.GetEvent<MovieSelectedChangedEvent>().Publish(new MovieSelectedChangedEventArgs(null,null));
        }

        /// <summary>
        /// Sync the time of view-model to data model
        /// </summary>
        /// <param name="time"></param>
        public void SyncCurrentTime(long time)
        {
            this._model.CurrentTime = time;
        }

        /// <summary>
        /// Lists the visible tracks in Children order, with each video track's visible AudioTrack
        /// placed right after it. The audio track is added even when its video track is hidden.
        /// </summary>
        public List<TrackViewModel> GetAllTracks()
        {
            List<TrackViewModel> tracks = new List<TrackViewModel>();

            foreach (TrackViewModel track in this.Children)
            {
                if (((TrackViewModel)track).IsVisible)
                {
                    tracks.Add((TrackViewModel)track);
                }
                if ((track is VideoTrackViewModel) && (((VideoTrackViewModel)track).AudioTrack != null) && ((VideoTrackViewModel)track).AudioTrack.IsVisible)
                {
                    tracks.Add(((VideoTrackViewModel)track).AudioTrack);
                }
            }
            return tracks;
        }
        

        
        /// <summary>
        /// Stores the offset in a field because the item is inserted later, in the progress
        /// callback. The offset is stored even when MediaCategory is null and nothing is added.
        /// </summary>
        public void AddNarrationItem(string audioFileName, long offset)
        {
            this._timelinePosBeforeAudioRecording = offset;

            List<string> fileNames = new List<string>();
            fileNames.Add(audioFileName);

            MediaCategory mediaCategory = (EditingViewSolution.Current.Library as Library).MediaCategory;
            if (mediaCategory != null)
            {
                mediaCategory.AddMediaFiles(fileNames, AddMediafilesProcessChanged, null, true);
            }
        }

        /// <summary>
        /// Runs for each progress report from adding the media files. Every report whose user state
        /// is AssetAdderProgressChangedArgs and whose file resolves to a library asset inserts one
        /// new audio item into the last child track at the stored offset, as its own undo unit.
        /// </summary>
        private void AddMediafilesProcessChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            AssetAdderProgressChangedArgs progressChanged = e.UserState as AssetAdderProgressChangedArgs;
            if (progressChanged == null)
            {
                return;
            }
            SelleVan.Assets.Interface.AssetId masterId = EditingViewSolution.Current.Library.GetMediaAsset(progressChanged.FileName);

            if (masterId == null)
            {
                return;
            }

            // The last child is treated as the narration target. Indexing with Count - 1 requires
            // at least one child, and a last child that is not a TrackViewModel ends the call.
            TrackViewModel audioTrack = this.Children[this.Children.Count - 1] as TrackViewModel;

            if (audioTrack == null)
            {
                return;
            }

            UndoHistory.Start("UndoUnit_AddNarration", EditingViewSolution.OnTimelineChanged);

            // The item is built from the asset id and the frame rate of the current item as a
            // double.
            AudioItem item = new AudioItem(masterId, 0, EditingSolution.Manager.CurrentItem.Setting.FrameRate.DoubleValue, 0, 0);
            List<VisualItem> items = new List<VisualItem>();
            items.Add(item);

            // The item is inserted with Split mode, at the position that was recorded when
            // narration was requested.
            audioTrack.InsertItems(items, this._timelinePosBeforeAudioRecording, TrackOperateMode.Split);
            UndoHistory.Commit();
        }
        
        /// <summary>
        /// Cycles the track height S → M → XL → S, and HeightAuto goes to S. Any value not listed
        /// leaves the height unchanged.
        /// </summary>
        public void SwitchTimelineView()
        {
            switch (_height)
            {
                case TrackHeight.HeightS:
                    ChangeTrackHeight(TrackHeight.HeightM);
                    break;
                case TrackHeight.HeightM:
                    ChangeTrackHeight(TrackHeight.HeightXL);
                    break;
                case TrackHeight.HeightXL:
                    ChangeTrackHeight(TrackHeight.HeightS);
                    break;
                case TrackHeight.HeightAuto:
                    ChangeTrackHeight(TrackHeight.HeightS);
                    break;
            }
        }

        public List<VisualItemViewModel> GetAllItems()
        {
            // Flattens the children of the tracks returned by GetAllTracks, so only visible tracks
            // contribute. A child that is not a VisualItemViewModel becomes a null entry through
            // the as-cast.
            List<VisualItemViewModel> allSelItems = GetAllTracks()
                .SelectMany(track => track.Children.Select(item => item as VisualItemViewModel))
                .ToList();
            return allSelItems ?? new List<VisualItemViewModel>();
        }

		public void AddTrack(VideoTrack track)
        {
            this._model.AddTrack(track);
        }

        public void AddTrack(bool hasVideo, bool hasAudio)
        {
            this._model.AddTrack(hasVideo, hasAudio);
        }

		/// <summary>
		/// Scans Children on each get and returns the first VideoTrackViewModel in collection
		/// order, or null when there is none.
		/// </summary>
		public VideoTrackViewModel TopVideoTrackViewModel
		{
			get
			{				
				foreach(var n in Children)
				{
					if(n is VideoTrackViewModel)
					{
						return n as VideoTrackViewModel;
					}					
				}
				return null;
			}
		}

        /// <summary>
        /// Add item to linked video/audio
        /// </summary>
        /// <param name="sModel">for audio item, sModel is linked item of its linked SourceItem</param>
        public void AddLinkedItem(SourceItemViewModel sModel)
        {
            // _linkedItems holds source view-models whose partner has not been found yet. A match
            // in that pending list is linked both ways and removed from it. Failing that, the
            // visible items are searched. If there is still no match, sModel itself is queued.
            // Example: a video view-model added first is queued; its audio added later finds it,
            // both link, and the queue empties.
            bool alreadyAdd = false;
            foreach(var sItem in this._linkedItems)
            {
               // sModel.DataModel must be a SourceItem; otherwise the as-cast yields null and
               // accessing LinkedItem throws.
               if(sItem.DataModel == (sModel.DataModel as SourceItem).LinkedItem)
               {
                   sItem.LinkedItem = sModel;
                   sModel.LinkedItem = sItem;
                   // The break right after Remove is required, because continuing to enumerate a
                   // modified collection would throw.
                   this._linkedItems.Remove(sItem);
                   alreadyAdd = true;
                   break;
               }
            }

            if(!alreadyAdd)
            {
                // Only items on visible tracks are searched, so a partner on a hidden track is not
                // found here and sModel is queued instead.
                IEnumerable<VisualItemViewModel> allSItem = from item in this.GetAllItems()
                                                             where item is SourceItemViewModel
                                                             select item;
                foreach(var item in allSItem)
                {
                    if(item.DataModel == (sModel.DataModel as SourceItem).LinkedItem)
                    {
                        (item as SourceItemViewModel).LinkedItem = sModel;
                        sModel.LinkedItem = item as SourceItemViewModel;
                        alreadyAdd = true;
                        break;
                    }
                }

                if(!alreadyAdd)
                {
                    this._linkedItems.Add(sModel);
                }
            }
        }

        /// <summary>
        /// Delete effect or delete item.
        /// </summary>
        /// <param name="mode"></param>
        public void DeleteItems(TrackOperateMode mode)
        {
            // With no selection nothing happens. If an effect item has selected keyframes, only
            // those keyframes are removed. Audio effects are gated by TimelineMax and other
            // effects by KeyFrameMax. Otherwise the action depends on the selected layer.
            if (SelectItems.Count == 0)
                return;
            EffectItemViewModel effectItemViewModel = this.GetKeyFrameSelectedEffectItem();
            if (effectItemViewModel != null)
            {
                if (effectItemViewModel.EffectType == EffectType.Audio &&
                    LicenseHelper.GetLimitationValue(LicenseLimitationId.TimelineMax, false, true) <= 0)
                {
                    return;
                }

                if (effectItemViewModel.EffectType != EffectType.Audio &&
                    LicenseHelper.GetLimitationValue(LicenseLimitationId.KeyFrameMax, false, true) <= 0)
                {
                    return;
                }

                UndoHistory.Start("Remove keyframes", EditingViewSolution.OnTimelineChanged);
                effectItemViewModel.RemoveSelectedKeyFrames();
                UndoHistory.Commit();
            }
            else
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.TimelineMax, false, true) <= 0)
                {
                    return;
                }
                SelectedLayer sLayer = this.CurrentSeletedLayer;
                switch (sLayer)
                {
                    case SelectedLayer.MainTimeline:
                        {
                            UndoHistory.Start("Remove items", EditingViewSolution.OnTimelineChanged);
                            bool isShiftRemoved = false;
                            // Split mode with no transition in the selection shift-removes the
                            // span from the earliest start to the latest end. Example: items at
                            // 100–200 and 300–350 give a start of 100 and a length of 250. If
                            // every item sits on the same SubtitleTrack, only that track shifts;
                            // otherwise the whole model does.
                            if (mode == TrackOperateMode.Split)
                            {
                                bool hasTransitionItem =	SelectItems.Any(item => item is TransitionItemViewModel);
                                if(!hasTransitionItem)
                                {
                                	var startTime  = SelectItems.Min(item => item.StartTime);
                                	var endtime = SelectItems.Max(item => item.StartTime + item.Duration);
                                	var commonparent = ((SelectItems[0]).DataModel).Parent;
                                	// Shifts remove
                                	if( commonparent is SubtitleTrack && SelectItems.All(item =>((item.DataModel).Parent == commonparent )) 						   )
                                		(commonparent as SubtitleTrack).ShiftRemove(startTime, endtime - startTime);
                                	else 
                                		this._model.ShiftRemove(startTime, endtime - startTime);
                                	isShiftRemoved = true;
                                }
                                
                            }
                            // This loop runs for other modes, or when a transition is selected. It
                            // removes the last selected item each time and ends only because
                            // RemoveItSelf takes the item out of SelectItems.
                            while (!isShiftRemoved && SelectItems.Count > 0)
                            {
                                SourceItemViewModel item = SelectItems[SelectItems.Count - 1] as SourceItemViewModel;
                                //if m_linkItem is Locked, clear the mutual link, to make the pair audio will be deleted
                                if (item != null && item.LinkedItem != null && item.LinkedItem.IsLocked)
                                {
                                    item.LinkedItem.LinkedItem = null;
                                    item.LinkedItem = null;
                                }

                                SelectItems[SelectItems.Count - 1].RemoveItSelf(mode);
                            }
                            UndoHistory.Commit();
                            break;
                        }
                    // Nothing is removed on this layer, and no undo unit is opened.
                    case SelectedLayer.MainEffect:
                        // effect 
                        break;
                    case SelectedLayer.SubEffect:
                        {
                            // The first pass stops at the first source item whose selected effect
                            // can be deleted. If there is none, nothing is deleted and no undo
                            // unit is opened.
                            bool bOK = false;
                            foreach (VisualItemViewModel item in SelectItems)
                            {
                                SourceItemViewModel sourceItem = item as SourceItemViewModel;
                                if (sourceItem != null)
                                {
                                    bOK = sourceItem.QuerySelectedEffectCanDelete();
                                    if (bOK)
                                        break;
                                }
                            }
                            if (bOK)
                            {
                                bool isSetIndicatorDirty = false;

                                // Any selected pillar-box filler effect switches the undo label to
                                // UndoRidBlackBars and triggers a refresh of the property panel
                                // after the deletion.
                                foreach (VisualItemViewModel item in SelectItems)
                                {
                                    SourceItemViewModel sourceItem = item as SourceItemViewModel;
                                    if (sourceItem != null && sourceItem.IsSelectVisiablePillarBoxFillerEffect())
                                    {
                                        isSetIndicatorDirty = true;
                                    }
                                }


                                string strMessage = isSetIndicatorDirty ? "UndoRidBlackBars" : "Remove effect";
                                UndoHistory.Start(strMessage, EditingViewSolution.OnTimelineChanged);

                                foreach (VisualItemViewModel item in SelectItems)
                                {
                                    SourceItemViewModel sourceItem = item as SourceItemViewModel;
                                    if (sourceItem != null)
                                    {
                                        sourceItem.TryDeleteSelectedEffect();
                                    }
                                }

                                // The refresh runs before Commit, so it is part of the same undo
                                // unit as the deletions.
                                if (isSetIndicatorDirty && EditingViewSolution.EditViewModel.PropertyViewModel != null)
                                {
                                    EditingViewSolution.EditViewModel.PropertyViewModel.UpdatePropertiesForRidBlackBars(false, true);
                                }

                                UndoHistory.Commit();
                            }
                            break;
                        }
                }
            }
        }

		/// <summary>
		/// Checks the license limit, then reverses black-bar removal for the given item through
		/// PipWizardHelper.
		/// </summary>
		public void UndoRidBlackBars(VisualItem model)
        {
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.TimelineMax, false, true) <= 0)
            {
                return;
            }

            PipWizardHelper.UndoRidBlackBars(model);
        }

		public void RidBlackBarsForAllClips()
		{
			// Takes the model's video and image items that CanRidBlackBars accepts. ToList never
			// returns null, so an empty result still opens and commits an empty undo unit.
			var blackBarsNeed = (_model.AllVideoAndImageItems.Where(item => PipWizardHelper.CanRidBlackBars(item)).ToList());
			if(blackBarsNeed != null)
			{
				UndoHistory.Start("RidBlackBarsForAllClips", EditingViewSolution.OnTimelineChanged);
				foreach(var item in blackBarsNeed)
				{
					// Each item is processed with false as the second argument, whereas the
					// single-item RidBlackBars passes true.
					PipWizardHelper.RidBlackBars(item, false);
				}
				UndoHistory.Commit();
			}
		}
        public void RidBlackBars(VisualItem model)
        {
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.TimelineMax, false, true) <= 0)
            {
                return;
            }

			PipWizardHelper.RidBlackBars(model, true);
        }

        /// <summary>
        /// Maps the item's asset type to a pre-trim type and opens the dialog for the timeline.
        /// Movie maps to Video, Audio and MusicTrack map to Audio, and both picture types map to
        /// Picture. Subtitle maps to Subtitle only when the item's parent is a SubtitleTrack. Every
        /// other case keeps the Video default. A null model does nothing once the license check has
        /// passed.
        /// </summary>
        public void TrimItem(VisualItem model)
        {
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.TimelineMax, false, true) <= 0)
            {
                return;
            }

            if (model != null)
            {
                AssetType assetType = model.AssetType;
                PreTrimType preTrimType = PreTrimType.Video;
                switch (assetType)
                {
                    case AssetType.Movie:
                        preTrimType = PreTrimType.Video;
                        break;

                    case AssetType.Audio:
                    case AssetType.MusicTrack:
                        preTrimType = PreTrimType.Audio;
                        break;

                    case AssetType.Picture:
                    case AssetType.PictureForMotionMenu:
                        preTrimType = PreTrimType.Picture;
                        break;

                    case AssetType.Subtitle:
                        {
                            if ((model.Parent is SubtitleTrack))
                            {
                                preTrimType = PreTrimType.Subtitle;
                            }
                        }
                        break;
                }
                PreTrimHelper.ShowPreTrimDlg(model, preTrimType, PreTrimPlace.Timeline);
            }
        }

		/// <summary>
		/// Reads the current title's AdvMovie aspect ratio and tests 16:9, 2:1, 4:3 and 9:16 in
		/// that order. Any ratio that matches none of them falls back to VR_16_9.
		/// </summary>
		private VideoRatio GetCurrentAdvMovieAR()
        {
            VideoRatio ret = VideoRatio.VR_16_9;
            VMDAspectRatio aspectRatio = EditingSolution.Manager.CurrentTitle.AdvMovie.Setting.AspectRatio;

            if (aspectRatio.Is16x9)
            {
                return VideoRatio.VR_16_9;
            }
            else if (aspectRatio.Is2x1)
            {
                return VideoRatio.VR_2_1;
            }
            else if (aspectRatio.Is4x3)
            {
                return VideoRatio.VR_4_3;
            }
            else if (aspectRatio.Is9x16)
            {
                return VideoRatio.VR_9_16;
            }

            return ret;
        }
    }
}
