/*
 * Advanced-mode timeline handler for files dropped from Windows Explorer or supplied as
 * PreAddedFilesArgs. During a drag it records the track under the pointer and refuses drops while
 * the timeline is adding asynchronously. A drop checks the license limit, the busy state and the
 * file list, then queues work on the dispatcher that resolves assets, runs first-time timeline
 * setting checks and adds the files inside one undo step. AddToTimeline overrides the per-asset
 * step to pick a track and append the item; AddCompleted clears the target and focuses the track
 * scroller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;

namespace SelleVan.EditingUI
{
	class TimelineExplorerDragDrop : ExplorerDragDrop
	{
		/// <summary>
		/// Set by GetTargetTrack on enter and over, cleared on leave and after adding completes.
		/// </summary>
		private TrackViewModel _targetTrack;
		private TimelineViewModel _timelineVM;
        private FrameworkElement _timelineUI;
        private ScrollViewer _trackContentViewer;

		/// <summary>
		/// With a null UI element, as when built through the factory with none, no target track is
		/// tracked and AddToTimeline always falls back to a default track.
		/// </summary>
		public TimelineExplorerDragDrop(FrameworkElement timelineUI, ViewModeBase timelineViewModel)
		{
			_timelineVM = timelineViewModel as TimelineViewModel;

			if (timelineUI != null)
			{
				_timelineUI = timelineUI;
				_trackContentViewer = timelineUI.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;
			}
		}
		public override void OnDrop(DragEventArgs e)
		{
			// Explorer drops set the flag true and pre-added files set it false, but the queued
			// work in DropFiles sets it true again whenever files are present.
			TimelineSetting.IsDropFileFromWinExplorerToTL = true;
			DropFiles(DragDropHelper.GetDragFiles(e, true));
			base.OnDrop(e);
		}
		public override void OnDrop(PreAddedFilesArgs args)
		{
			TimelineSetting.IsDropFileFromWinExplorerToTL = false;
			DropFiles(args.FileList);
			base.OnDrop(args);
		}


		public override void OnDragEnter(DragEventArgs e)
		{
			// Publishes a Select action with a null item and -1 before locating the target track.
			SelleVan.Editing.EditingSolution.GetEvent<SelleVan.Movie.Interface.ItemActionEvent>().Publish(new ItemActionEventArgs(ItemAction.Select, null, -1));
			GetTargetTrack(e);
			base.OnDragEnter(e);
		}


		public override void OnDragOver(DragEventArgs e)
		{
			GetTargetTrack(e);
			base.OnDragOver(e);

            // Runs after the base sets the effect, so it overrides it to None while the timeline
            // is adding asynchronously.
            if (_timelineVM != null && _timelineVM.IsAddingAsyn)
            {
                e.Effects = DragDropEffects.None;
            }
		}

		public override void OnDragLeave(DragEventArgs e)
		{
            EditingSolution.GetEvent<ItemActionEvent>().Publish(new ItemActionEventArgs(ItemAction.Hide, null, -1));
			_targetTrack = null;
			base.OnDragLeave(e);
		}
		/// <summary>
		/// Picks the track: a video or image item goes to the track under the pointer if supported,
		/// else to an audio track when the asset has audio (a video track's linked audio track if
		/// visible). Audio goes to a video track's visible linked audio track, or to an audio track
		/// itself. Otherwise the default track is used, and the item is appended at the end.
		/// </summary>
		protected override void AddToTimeline(AssetId assetId)
		{
			base.AddToTimeline(assetId);
			VisualItem item = TimelineHelper.CreateVisualItemFromAssetID(assetId);
			if (item == null)
			{
				return;
			}
			List<VisualItem> items = new List<VisualItem>();
			items.Add(item);

			// handle the target track
			TrackViewModel targetTrack = null;
			bool isSupported = false;
			if (_targetTrack != null)
			{
				if (item.AssetType == AssetType.Video || item.AssetType == AssetType.Image)
				{
					isSupported = _targetTrack.IsSupportDragItem(item.AssetType, DragStatus.NewInsert);
					if (!isSupported)
					{
						if (null != assetId.MediaAsset && assetId.MediaAsset.HasAudioStream &&
							(_targetTrack.Type == TrackType.Audio ||
							 (_targetTrack.Type == TrackType.Video && (_targetTrack as VideoTrackViewModel).AudioTrack.IsVisible)))
						{
							isSupported = true;
							// On a video track the item goes to its linked audio track
							// instead.
							if (_targetTrack.Type == TrackType.Video)
							{
								targetTrack = (_targetTrack as VideoTrackViewModel).AudioTrack;
							}
						}
					}
				}
				else if (item.AssetType == AssetType.Audio || item.AssetType == AssetType.WholeMusic)
				{
					if (_targetTrack.IsSupportDragItem(item.AssetType, DragStatus.NewInsert) &&
						_targetTrack.Type == TrackType.Video && (_targetTrack as VideoTrackViewModel).AudioTrack.IsVisible)
					{
						targetTrack = (_targetTrack as VideoTrackViewModel).AudioTrack;
					}
					// An audio item is accepted as-is only on an audio track; a linked audio track
					// chosen above is kept either way.
					if (_targetTrack is AudioTrackViewModel)
					{
						isSupported = true;
					}
				}

				if (isSupported && targetTrack == null)
				{
					targetTrack = _targetTrack;
				}
			}
			// No pointed-at track or an unsupported one falls back to the default track for the
			// asset type; with none, the asset is not added.
			if (targetTrack == null)
			{
				targetTrack = GetDefaultTrack(item.AssetType);
			}
			if (targetTrack == null)
			{
				return;
			}
            // set the start time
            
            long startTick = targetTrack.Duration;
            // Appends at the end: a video track at 10 s whose visible audio track runs to 12 s
            // gives a start of 12 s.
            if (targetTrack.Type == TrackType.Video && (targetTrack as VideoTrackViewModel).AudioTrack.IsVisible)
            {
                startTick = Math.Max(startTick, (targetTrack as VideoTrackViewModel).AudioTrack.Duration);
            }
            item.StartTime = startTick;

			// drop into timeline
            TimelineEventHelper.AddItems(items, _timelineVM, targetTrack, 0.0, TrackOperateMode.None);

			// Scrolls the timeline so the new item's start is visible.
			ScrollIntoView(item.StartTime);
			if (_timelineVM != null)
			{
				// Reports the item's start and the track's length after the add.
				_timelineVM.OnAssetsDropped(item.StartTime, targetTrack.Duration);
			}
		}

		protected override void AddCompleted()
		{
			base.AddCompleted();

            EditingSolution.GetEvent<ItemActionEvent>().Publish(new ItemActionEventArgs(
                ItemAction.Hide, null, -1));
			_targetTrack = null;

            if (_trackContentViewer != null)
            {
                _trackContentViewer.Focus();
                Keyboard.Focus(_trackContentViewer);
            }
		}

		/// <summary>
		/// Needs at least two tracks. Video and image take the last VideoTrackViewModel in the
		/// list; audio takes the second-to-last track, so with 4 tracks index 2.
		/// </summary>
		private TrackViewModel GetDefaultTrack(AssetType type)
		{
            if (_timelineVM == null)
            {
                return null;
            }

            List<TrackViewModel> tracks = _timelineVM.GetAllTracks();
            if (tracks.Count < 2)
            {
                return null;
            }

			switch (type)
			{
				case AssetType.Video:
				case AssetType.Image:
                    for (int i = tracks.Count - 1; i >= 0; i--)
                    {
                        if (tracks[i] is VideoTrackViewModel)
                        {
                            return tracks[i];
                        }
                    }
                    return null;
				case AssetType.Audio:
				case AssetType.WholeMusic:
					return tracks[tracks.Count - 2];
			}
			return null;
		}
		private void ScrollIntoView(long time)
		{
			if (_timelineUI == null)
			{
				return;
			}

			// Scrolls only when x lies outside the visible range. Left 0, width 800, x 1000:
			// center 400, interval 600, scroll to 1400. Left 1000, width 800, x 200: center 1400,
			// interval -1200, scroll to -200.
			double x = TimeLineConstant.ConvertTimeToUIWidth(_timelineVM.Zoom, time);
			double leftX = _trackContentViewer.ContentHorizontalOffset;
			double rightX = leftX + _trackContentViewer.ViewportWidth;
			if (x < leftX || x > rightX)
			{
				double handleWidth = _trackContentViewer.ViewportWidth;
				double viewportCenter = leftX + handleWidth / 2;
				double interval = x - viewportCenter;
				if (interval >= 0)
				{
					_timelineVM.TimelineEventHelper.ScrollTimelineHorizontal((int)(leftX + handleWidth + interval));
				}
				else
				{
					_timelineVM.TimelineEventHelper.ScrollTimelineHorizontal((int)(leftX + interval));
				}
			}
		}
		/// <summary>
		/// Hit-tests each child track by the pointer's Y in the scroll viewer; the first match wins
		/// and none leaves the target null.
		/// </summary>
		private void GetTargetTrack(DragEventArgs e)
		{
            if (_trackContentViewer == null)
            {
                return;
            }
            Point p = e.GetPosition(_trackContentViewer);
			TrackViewModel target = null;
            foreach (TreeViewItemViewModel item in _timelineVM.Children)
            {
                target = (item as TrackViewModel).GetMouseOverTrack(p.Y);
                if (target != null)
                {
                    break;
                }
            }
            _targetTrack = target;
		}
		private void DropFiles(string[] filenames)
		{
			// A clip limit of zero or less ends the drop after hiding the item action.
			if (LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.milestone4_maximum_number_of_clips_per_episode, false, true) <= 0)
			{
                EditingSolution.GetEvent<ItemActionEvent>().Publish(new ItemActionEventArgs(
                    ItemAction.Hide, null, -1));
				return;
			}

			if (_timelineVM == null || _timelineVM.IsAddingAsyn)
            {
                EditingSolution.GetEvent<ItemActionEvent>().Publish(new ItemActionEventArgs(
                    ItemAction.Hide, null, -1));
                return;
            }

            if (filenames == null || filenames.Count() == 0)
			{
                EditingSolution.GetEvent<ItemActionEvent>().Publish(new ItemActionEventArgs(
                    ItemAction.Hide, null, -1));
				return;
			}

			// Queued at Normal priority, so it runs after the drop event handler has returned.
			Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
			{
					if (filenames != null && filenames.Length > 0)
					{
						TimelineSetting.IsDropFileFromWinExplorerToTL = true;
                        // DO NOT change the display order of the timeline setting window, and DO NOT change the 
                        // order of all the assets in the asset list.
                        List<AssetId> RawFilesList = new List<AssetId>();
                        foreach (var file in filenames)
                        {
                            // Files that do not resolve are left out of the setting checks, but
                            // the full filename list is still passed to AddDroppedFiles.
                            var assetId = LibraryHelper.GetMediaAssetSwiftly(file);
                            if (assetId != null)
                            {
                                RawFilesList.Add(assetId);
                            }
                        }

                        TimelineSettingHelper.CheckTimelineSettingFirstTime(RawFilesList, false, false, false, false);
                        TimelineSettingHelper.CheckLimitedTLSettingFirstTime(RawFilesList);
					}

					_timelineVM.ClearAllSelectors();
					// Start and Commit bracket the add so all dropped files form one undo step.
					_timelineVM.UndoHistory.Start("Drop files from explorer to timeline", () => { EditingViewSolution.OnTimelineChanged(); });
                    _timelineVM.AddingAsynItemCount++;
					AddDroppedFiles(filenames);
                    _timelineVM.AddingAsynItemCount--;
					_timelineVM.UndoHistory.Commit();
                    TimelineSettingHelper.ChangeMovieOptionFirstTime();
			}));
		}
	}

}
