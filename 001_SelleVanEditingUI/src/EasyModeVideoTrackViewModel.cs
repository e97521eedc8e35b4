/*
 * Mirrors a video track as a list of child view models and also reacts to the audio and text
 * tracks passed in with it. The constructor builds one child per video item around an empty
 * placeholder child. The collection-change handlers then add, remove or clear children as the
 * track changes, and renumber ZIndex after every change. Cuts, inserts, moves and removals go
 * through an ExpressTrackOperation that wraps the video track, and several are bracketed by
 * History.Start/Commit so they undo as one step. Text items are attached to the video children
 * they overlap, and that mapping is rebuilt when editing loads or UpdateTrack runs. The
 * fit-slideshow command lengthens or shortens image durations until the video track matches the
 * music track's duration.
 */
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Editing.Interface;
using SelleVan.Movie.Interface;
using SelleVan.NVResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SelleVan.EditingUI
{
    public class EasyModeVideoTrackViewModel : EasyModeTrackViewModel
    {
        /// <summary>
        /// Data model the children mirror; its ReadOnlyItems change events drive
        /// VideoTrack_CollectionChanged until Dispose unsubscribes.
        /// </summary>
        private VideoTrack _videoTrack;
        private AudioTrack _audioTrack;
        /// <summary>
        /// Text track, typed as VideoTrack; its items are read back as TextItem in
        /// TextShiftMovieItem.
        /// </summary>
        private VideoTrack _textTrack;

        /// <summary>
        /// Wraps _videoTrack for cut, add, move, remove and trim operations; created in the
        /// constructor and disposed in Dispose.
        /// </summary>
        private ExpressTrackOperation _videoTrackOperaton;
        /// <summary>
        /// Text view models that OnAddTextItem has attached to a text item; ResetTextItem detaches
        /// each of them before rebuilding the list.
        /// </summary>
        private List<EasyModeTextItemViewModel> _validTextItems;
        private bool _isInsertLineVisible;

        /// <summary>
        /// In seconds; multiplied by the frame rate and rounded up to give the smallest image
        /// length, in frames, that the shrink step aims for (30 fps gives 60 frames).
        /// </summary>
        private const double MIN_FIT_SLIDESHOW_PICTURE_DURATION = 2.0;
        private const long MIN_DURATION = 1; // Minimum editable duration of an image is one frame.
        /// <summary>
        /// Filled together by InitFitSlideshowToMusicData, so index i in _imageList and
        /// _imageFrameCount refers to the same image; the frame counts are working copies that the
        /// shrink steps decrement.
        /// </summary>
        private List<ImageItem> _imageList;
        private List<long> _imageFrameCount;
        /// <summary>
        /// Per-image change in length, in frames and zero or negative, later passed to Trim;
        /// cleared at the start of each shrink run and appended to in image order.
        /// </summary>
        private IList<long> _offsetList;
        /// <summary>
        /// Created lazily by IFitSlideshowToAudioCommand and then reused for the lifetime of this
        /// view model.
        /// </summary>
        private CompositeCommand _fitSlideshowToAudioCommand;

        public EasyModeVideoTrackViewModel(VideoTrack videoTrack, AudioTrack audioTrack, VideoTrack textTrack, TreeViewItemViewModel parent)
          : base(parent)
        {
            _videoTrack = videoTrack;
            // Built before any child exists so that child view models created below can reach the
            // operation through this parent.
            _videoTrackOperaton = new ExpressTrackOperation(videoTrack);
            _videoTrack.ReadOnlyItems.CollectionChanged += VideoTrack_CollectionChanged;

            // The placeholder goes in first, so items inserted at index 0 afterwards end up in
            // front of it.
            EasyModeEmptyVideoItemViewModel emptyItemViewModel = new EasyModeEmptyVideoItemViewModel(this);
            Children.Add(emptyItemViewModel);

            long maxDuration = 0;
            // Walks backwards and inserts each item at 0, so Children ends up in track order: for
            // items A, B, C it goes [C, empty], then [B, C, empty], then [A, B, C, empty].
            for (int i = videoTrack.ReadOnlyItems.Count - 1; i >= 0; i--)
            {
                EasyModeVideoItemViewModel childModel = new EasyModeNoEasyItemViewModel(videoTrack.ReadOnlyItems[i], this);
                // A movie-theme item that is last on the track is appended after the placeholder
                // instead, giving [A, B, empty, Theme].
                if (i == videoTrack.ReadOnlyItems.Count - 1 && videoTrack.ReadOnlyItems[i].GroupType == ItemGroupType.MovieTheme)
                {
                    Children.Add(childModel);
                }
                else
                {
                    Children.Insert(0, childModel);
                }

                // Called right after each insert, while only the items later in the track have
                // been added.
                childModel.UpdateNearItems();

                if (maxDuration < childModel.Duration)
                {
                    maxDuration = childModel.Duration;
                }

                // Items that are already selected in the data model are registered with the
                // current easy-mode selection so the two stay in agreement.
                EasyModeViewModel easyModeVM = EditingViewSolution.EditViewModel.CurrentEasyModel;
                if (childModel.IsSelected)
                {
                    easyModeVM.AddSelector(childModel);
                }
            }

            // Refreshed only after the loop, once every neighbour of the placeholder exists.
            emptyItemViewModel.AudioItem.Update();

            _audioTrack = audioTrack;
            _audioTrack.ReadOnlyItems.CollectionChanged += AudioTrack_CollectionChanged;

            _textTrack = textTrack;
            _validTextItems = new List<EasyModeTextItemViewModel>();
            _textTrack.ReadOnlyItems.CollectionChanged += TextTrack_CollectionChanged;

            // Rebuilds the text mapping when editing has loaded; Dispose removes this subscription
            // again.
            EditingSolution.GetEvent<EditingLoadedEvent>().Subscribe(HandleEditingLoadEvent);
        }

        public AudioTrack AudioTrack
        {
            get { return _audioTrack; }
        }

        public VideoTrack TextTrack
        {
            get { return _textTrack; }
        }

        public ExpressTrackOperation ExpressTrackOperation
        {
            get { return _videoTrackOperaton; }
        }

        public VideoTrack DataModel
        {
            get { return _videoTrack; }
        }

        public long Duration
        {
            // Returns 0 when there is no video track.
            get
            {
                if (_videoTrack != null)
                {
                    return _videoTrack.Duration;
                }

                return 0;
            }
        }

        public long MaxVideoItemDuration
        {
            // Length of the longest single item on the video track; 0 when the track is empty.
            get
            {
                long max = 0;

                foreach (VisualItem item in _videoTrack.ReadOnlyItems)
                {
                    if (item.Duration > max)
                    {
                        max = item.Duration;
                    }
                }

                return max;
            }
        }

        public bool IsInsertLineVisible
        {
            get
            {
                return _isInsertLineVisible;
            }
            set
            {
                // Raises no event when the value is unchanged. When the line turns on,
                // InsertLineMargin is raised first so the margin is recomputed before the
                // visibility change is seen.
                if (_isInsertLineVisible != value)
                {
                    _isInsertLineVisible = value;

                    if (_isInsertLineVisible)
                    {
                        OnPropertyChanged("InsertLineMargin");
                    }

                    OnPropertyChanged("IsInsertLineVisible");
                }
            }
        }

        public Thickness InsertLineMargin
        {
            // Adds up the widths of the children in order until it reaches the first one that
            // shows an insert line. Each width comes from the child's duration and the UI height.
            // A front line sits at left + TRANSITION_WIDTH + 1. A behind line also counts that
            // child's own width and then adds 3. With two children of width 100 and a front line
            // on the second, left is 100 and the margin is 100 + TRANSITION_WIDTH + 1. With no
            // marked child the result is a zero Thickness.
            get
            {
                EasyModeViewModel easyModeVM = EditingViewSolution.EditViewModel.CurrentEasyModel;

                double left = 0;
                // The foreach casts every child, the placeholder included, to
                // EasyModeVideoItemViewModel.
                foreach (EasyModeVideoItemViewModel childModel in Children)
                {
                    if (childModel.IsFrontInsertLineVisible || childModel.IsBehindInsertLineVisible)
                    {
                        if (childModel.IsFrontInsertLineVisible)
                        {
                            return new Thickness(left + EasyModeConstant.TRANSITION_WIDTH + 1, 0, 0, 0);
                        }

                        left +=
                            EasyModeConstant.GetNoEasyItemUIWidth(EasyModeConstant.GetVideoItemUIWidth(childModel.Duration,
                                                                                                       easyModeVM.
                                                                                                           EasyModeUIHeight));
                        return new Thickness(left + 3, 0, 0, 0);
                    }

                    left +=
                        EasyModeConstant.GetNoEasyItemUIWidth(
                            EasyModeConstant.GetVideoItemUIWidth(childModel.Duration, easyModeVM.EasyModeUIHeight));
                }

                return new Thickness();
            }
        }

        public ObservableCollection<MenuItemSource> MenuActions
        {
            // Builds a new collection on every read, so each binding gets fresh MenuItemSource
            // objects.
            get
            {
                return ConstructMenu();
            }
        }

        public ICommand IFitSlideshowToAudioCommand
        {
            get
            {
                // A CompositeCommand with a single DelegateCommand registered under this
                // instance's hash code; CanExecute is answered by IsCanFitSlideshowToAudio.
                if (_fitSlideshowToAudioCommand == null)
                {
                    _fitSlideshowToAudioCommand = new CompositeCommand();
                    _fitSlideshowToAudioCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>(
                    (param) =>
                    {
                        // GA
                        GAnalyticsHelper.Instance.TrackEvent("Level 3", "Use music fit tools", "General", "Editing screen");
                        // Two analytics events are recorded before the fit runs.
                        GAnalyticsHelper.Instance.TrackEvent("Level 4", "Fit Slide Show to Music", "Use music fit tools", "Editing screen");

                        FitSlideshowToMusic();
                    },
                    (param) =>
                    {
                        return IsCanFitSlideshowToAudio();
                    }));
                }

                return _fitSlideshowToAudioCommand;
            }
        }

        public void AudioShiftMovieItem(long time, long offset)
        {
            // Scans from the end and moves only the first movie-theme audio item it finds whose
            // start is at or after time, then stops. With time 100 and offset 30, a theme item at
            // 150 moves to 180.
            for (int i = _audioTrack.ReadOnlyItems.Count - 1; i >= 0; i--)
            {
                AudioItem item = _audioTrack.ReadOnlyItems[i] as AudioItem;
                if (item.StartTime >= time && item.GroupType == ItemGroupType.MovieTheme)
                {
                    item.StartTime += offset;
                    break;
                }
            }
        }

        public void TextShiftMovieItem(long time, long offset)
        {
            // Same scan as AudioShiftMovieItem, applied to the text track: only one movie-theme
            // text item at or after time is shifted.
            for (int i = _textTrack.ReadOnlyItems.Count - 1; i >= 0; i--)
            {
                TextItem item = _textTrack.ReadOnlyItems[i] as TextItem;
                if (item.StartTime >= time && item.GroupType == ItemGroupType.MovieTheme)
                {
                    item.StartTime += offset;
                    break;
                }
            }
        }

        public void InsertAudioItems(List<VisualItem> items, long startPoint, TrackOperateMode mode)
        {
            // Forwarded straight to the audio track without opening a history step.
            _audioTrack.Insert(items, startPoint, mode);
        }

        public void InsertTextItem(VisualItem item)
        {
            // A null item is ignored; otherwise the item is inserted in MoveRight mode.
            if (item != null)
            {
                _textTrack.Insert(item, TrackOperateMode.MoveRight);
            }
        }

        public void ClearTextItem(long startTime, long endTime)
        {
            // Widens [startTime, endTime) to the edges of the video children under its two ends,
            // then removes every text item that overlaps the widened range. With children [0,100)
            // and [100,250), clearing 120..180 finds the second child for both ends, so the range
            // becomes 100..250. A text item from 90 to 130 ends after 100 and starts before 250,
            // so it is removed.
            long sTime = 0, eTime = 0;
            long min = startTime;
            long max = endTime;
            if (GetIndexByTime(startTime, ref sTime, ref eTime) >= 0)
            {
                min = Math.Min(sTime, min);
                max = Math.Max(eTime, max);
            }

            // Uses endTime - 1 because the ranges are half-open, so the frame at endTime belongs
            // to the next child.
            if (GetIndexByTime(endTime - 1, ref sTime, ref eTime) >= 0)
            {
                min = Math.Min(sTime, min);
                max = Math.Max(eTime, max);
            }

            // Walks from the end so that removing an item does not shift the ones still to check.
            for (int i = _textTrack.ReadOnlyItems.Count - 1; i >= 0; i--)
            {
                VisualItem item = _textTrack.ReadOnlyItems[i];
                // This is an overlap test, so a text item that only touches min or max is kept.
                if (item.StartTime + item.Duration > min && item.StartTime < max)
                {
                    _textTrack.Remove(item, TrackOperateMode.MoveRight, true);
                }
            }
        }

        public void CutText(VisualItem item, long cuttime)
        {
            // Does nothing when there is no text track.
            if (_textTrack != null)
            {
                _textTrack.Cut(item, cuttime);
            }
        }

        public void UpdateTextHandlingStatus(long time)
        {
            foreach (EasyModeVisualItemViewModel item in EditingViewSolution.EditViewModel.CurrentEasyModel.SelectedItems)
            {
                if (item is EasyModeNoEasyItemViewModel)
                {
                    if (!item.IsMovieTheme && !item.IsPiP)
                    {
                        // when movieTheme is gone and pip not exist, this must be no easy item.
                        return;
                    }

                    EasyModeTextItemViewModel textItem = (item as EasyModeNoEasyItemViewModel).TextItem;
                    if (item.IsMovieTheme && textItem.IsSelected && textItem.MarkIn <= time && textItem.MarkOut >= time)
                    {
                        VisualItem visItem = textItem.DataModel;
                    }
                    if (item.IsPiP && textItem.IsPipHostItem && textItem.IsSelected && textItem.MarkIn <= time && textItem.MarkOut >= time)
                    {
                        VisualItem visItem = textItem.DataModel;
                    }
                }
                if (item is EasyModeMusicItemViewModel && !item.IsMovieTheme)
                {
                    return;
                }
                if (item is EasyModeTransitionItemViewModel)
                {
                    return;
                }
                if (item is EasyModeTextItemViewModel)
                {
                    EasyModeTextItemViewModel textItem = item as EasyModeTextItemViewModel;
                    if (textItem.IsSelected && textItem.MarkIn <= time && textItem.MarkOut >= time)
                    {
                        VisualItem visItem = textItem.DataModel;
                    }
                }
            }
        }

        public void DeleteTextOnly(VisualItem item)
        {
            // Removes the item from the text track only; the video track is left as it is, and a
            // null item is ignored.
            if (item == null)
            {
                return;
            }

            _textTrack.Remove(item, TrackOperateMode.MoveRight, true);
        }

        /// <summary>
        /// The item here is a destination item, which is not used here.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="cutTime"></param>
        public void CutItem(VisualItem item, long cutTime)
        {
            // Opens no history step, unlike CutVideo, so any undo grouping is up to the caller.
            _videoTrackOperaton.Cut(cutTime);
        }

        /// <summary>
        /// Cuts the video item at the given time.
        /// </summary>
        /// <param name="time"></param>
        public void CutVideo(long time)
        {
            if (_videoTrackOperaton != null)
            {
                // The cut forms a single undo step. Afterwards the easy-mode seek position is
                // reset, because the item under the playhead may have changed.
                History.Start("Cut the video", EditingViewSolution.OnTimelineChanged);
                _videoTrackOperaton.Cut(time);
                History.Commit();
                EditingViewSolution.EditViewModel.CurrentEasyModel.SetSeekPosition();
            }
        }

        public void UpdateTrack()
        {
            // Detaches every text view model and reattaches them from the current text track
            // items.
            ResetTextItem();
        }

        public override void ApplyTransition(bool isAudio, ApplyTransitionType type, TransitionItem item)
        {
            // Video transitions are applied through the operation; the audio track then gets an
            // ApplyForCut pass with a null item. If the video track is null and isAudio is false,
            // neither branch changes anything.
            if (_videoTrack != null && !isAudio) //if is video track, only video track apply transition need.
            {
                _videoTrackOperaton.ApplyTransitions(_videoTrack, type, item);

                //Because video track will modify the start time, must do it for audio track also.
                _audioTrack.ApplyTransition(ApplyTransitionType.ApplyForCut, null);
            }
            else if (_audioTrack != null)
            {
                if (isAudio)
                {
                    _audioTrack.ApplyTransition(type, item);
                }
            }
        }

        public void SetDurationForAllImage(long duration)
        {
            // Forwarded to the operation, which performs the change on the video track.
            if (ExpressTrackOperation != null)
            {
                ExpressTrackOperation.SetDurationForAllImage(duration);
            }
        }

        public void SelectItemByCurrentTime(long time)
        {
            // Does nothing when no child covers the time.
            EasyModeVideoItemViewModel item = GetItemByTime(time);
            if (item != null)
            {
                item.IsSelected = true;
            }
        }

        public EasyModeVideoItemViewModel GetItemByTime(long time)
        {
            // Each child covers [StartTime, StartTime + Duration), and the first match wins. A
            // child at 0 with duration 100 does not contain time 100, so that time goes to the
            // next child.
            foreach (EasyModeVideoItemViewModel childModel in Children)
            {
                if (time >= childModel.StartTime && time < childModel.StartTime + childModel.Duration)
                {
                    return childModel;
                }
            }

            return null;
        }

        public int GetIndexByTime(long time, ref long startTime, ref long endTime)
        {
            // The ref parameters end up holding the bounds of the last non-placeholder child
            // visited. That is the matched child, or the one before the placeholder when the
            // placeholder matches.
            foreach (EasyModeVideoItemViewModel childModel in Children)
            {
                if (!(childModel is EasyModeEmptyVideoItemViewModel))
                {
                    startTime = childModel.StartTime;
                    endTime = childModel.StartTime + childModel.Duration;
                }

                if (time >= childModel.StartTime && time < childModel.StartTime + childModel.Duration)
                {
                    // A hit on the placeholder reports the index just before it. For [0,100),
                    // [100,200) and a placeholder covering 200, time 200 gives index
                    // Placeholder.Index - 1 with bounds 100..200.
                    return childModel is EasyModeEmptyVideoItemViewModel ? childModel.Index - 1 : childModel.Index;
                }
            }

            // On -1 the ref values hold the bounds of the last non-placeholder child, or stay as
            // passed in when there is none.
            return -1;
        }

        public long GetEndTime()
        {
            long endtime = 0;
            // Latest end among the real children, ignoring the placeholder; 0 when there are none.
            foreach (EasyModeVideoItemViewModel childModel in Children)
            {
                if (!(childModel is EasyModeEmptyVideoItemViewModel))
                {
                    endtime = Math.Max(childModel.StartTime + childModel.Duration, endtime);
                }
            }

            return endtime;
        }

        /// <summary>
        /// Different with GetEndTime(), this method will not take text (movie theme) into account.
        /// </summary>
        /// <returns>The max end time of all medias.</returns>
        public long GetEndTimeWithoutText()
        {
            long endtime = 0;
            foreach (EasyModeVideoItemViewModel childModel in Children)
            {
                // Only children with no text item attached count, so any child that OnAddTextItem
                // has linked to a text item is left out.
                if (!(childModel is EasyModeEmptyVideoItemViewModel) && childModel is EasyModeNoEasyItemViewModel &&
                    (childModel as EasyModeNoEasyItemViewModel).TextItem.DataModel == null)
                {
                    endtime = Math.Max(childModel.StartTime + childModel.Duration, endtime);
                }
            }

            return endtime;
        }

        public void InsertItems(List<VisualItem> items, long startPoint, TrackOperateMode mode)
        {
            // Goes straight to the track instead of through the operation, and opens no history
            // step.
            _videoTrack.Insert(items, startPoint, mode);
        }

        public void InsetItems(int index, List<VisualItem> items, bool withHistory = true, bool checkLinkItem = false)
        {
            // Passing withHistory false lets a caller fold the add into a history step it has
            // already opened.
            if (withHistory)
            {
                History.Start("Add items to express video track", EditingViewSolution.OnTimelineChanged);
            }

            _videoTrackOperaton.Add(index, items, checkLinkItem);

            if (withHistory)
            {
                History.Commit();
            }
        }

        public void Remove(IList<VisualItem> items)
        {
            // Neither overload opens a history step; callers that need undo must open one
            // themselves.
            _videoTrackOperaton.Remove(items);
        }

        public void Remove(VisualItem item)
        {
            _videoTrackOperaton.Remove(item);
        }

        public void BackupTransitions(IList<VisualItem> delItems)
        {
            // Backs up the current transitions and then passes the items being deleted to
            // DeleteBackupTransitions; call RestoreTransitions once the removal is done.
            _videoTrackOperaton.BackupTransitions();
            _videoTrackOperaton.DeleteBackupTransitions(delItems);
        }

        public void RestoreTransitions()
        {
            _videoTrackOperaton.RestoreTransitions();
        }

        public void MoveItems(IList<int> oldIndexes, int newIndex)
        {
            // Transitions are backed up before the move and restored after it, all inside one
            // history step, so the move and its transition repair undo together.
            History.Start("Move items on storyboard", EditingViewSolution.OnTimelineChanged);
            _videoTrackOperaton.BackupTransitions();
            _videoTrackOperaton.Move(oldIndexes, newIndex);
            _videoTrackOperaton.RestoreTransitions();
            History.Commit();
        }

        public EasyModeEmptyVideoItemViewModel GetEmptyVideoItem()
        {
            EasyModeEmptyVideoItemViewModel emptyVM = null;
            // Scans from the end because the placeholder is normally last, or second to last when
            // a movie theme follows it; returns null when there is none.
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                emptyVM = Children[i] as EasyModeEmptyVideoItemViewModel;
                if (emptyVM != null)
                {
                    break;
                }
            }

            return emptyVM;
        }

        private void VideoTrack_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            EasyModeViewModel easyModeVM = EditingViewSolution.EditViewModel.CurrentEasyModel;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // Every new item takes part in the timeline-setting checks, but only
                        // e.NewItems[0] gets a child view model.
                        if (e.NewItems.Count > 0)
                        {
                            //Set the default timeline setting. No matter what item it is, when item add to video track, it should always check timeline setting.
                            List<VisualItem> items = new List<VisualItem>();
                            foreach (var newItem in e.NewItems)
                            {
                                var visualItem = newItem as VisualItem;
                                if (visualItem != null)
                                    items.Add(visualItem);
                            }
                            // Both checks get the same first two arguments; the third argument is
                            // true only for projects.
                            if (TimelineSetting.IsProject)
                            {  //If it is project, need to check the first video type and set timeline setting template.
                                TimelineSettingHelper.CheckTimelineSettingFirstTime(items, false, true);   //Only can use once.
                                TimelineSettingHelper.CheckLimitedTLSettingFirstTime(items, false, true);
                            }
                            else
                            {
                                TimelineSettingHelper.CheckTimelineSettingFirstTime(items, false, false);   //Only can use once.
                                TimelineSettingHelper.CheckLimitedTLSettingFirstTime(items, false, false);
                            }
                            

                            VisualItem newDataModel = e.NewItems[0] as VisualItem;

                            EasyModeNoEasyItemViewModel noeasyItem = new EasyModeNoEasyItemViewModel(newDataModel, this);

                            // A movie-theme item that does not start at 0 goes after the
                            // placeholder. Any other item is inserted at NewStartingIndex, which
                            // matches its index in Children because the placeholder sits after the
                            // regular items.
                            if (newDataModel.GroupType == ItemGroupType.MovieTheme && newDataModel.StartTime != 0)
                            {
                                Children.Add(noeasyItem);
                            }
                            else
                            {
                                Children.Insert(e.NewStartingIndex, noeasyItem);
                            }

                            // Thumbnails are only produced while the easy-mode view is showing.
                            if (EditingViewSolution.EditViewModel.IsEasyModeView)
                            {
                                noeasyItem.UpdateThumbnail();
                            }

                            noeasyItem.UpdateNearItems();

                            noeasyItem.AudioItem.Update();

                            // A movie theme added after an item turns on that item's transition
                            // display.
                            if (noeasyItem.IsMovieTheme && noeasyItem.PreviousItem != null)
                            {
                                noeasyItem.PreviousItem.IsShowTransition = true;
                            }

                            // The child that now follows the new one refreshes its audio and text
                            // parts and shows its transition.
                            EasyModeNoEasyItemViewModel nextItem = noeasyItem.NextItem as EasyModeNoEasyItemViewModel;
                            if (nextItem != null)
                            {
                                nextItem.AudioItem.Update();
                                nextItem.VideoItem.IsShowTransition = true;
                                nextItem.TextItem.Update();
                            }

                            //While importing multiple file, the auto fade effect is not need, because the fade effect will be recalcluate after imported all files.
                            if (EditingSolution.CurrentStatus != EditingStatus.Importing)
                            {
                                ApplyAllEffect(newDataModel);
                            }

                            // A selected new item replaces any text, transition, music or
                            // narration selection.
                            if (noeasyItem.IsSelected)
                            {
                                easyModeVM.ClearTextTransMusicNarrSelectors();
                                easyModeVM.AddSelector(noeasyItem);
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        // An index beyond Children is ignored, so no child is removed.
                        if (e.OldStartingIndex < Children.Count)
                        {
                            int removeIndex = e.OldStartingIndex;
                            // When the track index lands on the placeholder, the removed item is
                            // the theme child placed after it. For [A, empty, Theme], removing the
                            // theme at track index 1 finds the placeholder at 1 and removes index
                            // 2.
                            if ((Children[e.OldStartingIndex] as EasyModeVideoItemViewModel) is
                                EasyModeEmptyVideoItemViewModel)
                            {
                                removeIndex++;
                            }

                            EasyModeVisualItemViewModel videoItemVM = Children[removeIndex] as EasyModeVisualItemViewModel;
                            EasyModeVisualItemViewModel previous = null;

                            // The child and its fade-in transition leave the selection before
                            // disposal, so the selection holds no disposed objects.
                            if (videoItemVM != null)
                            {
                                if (videoItemVM.IsSelected)
                                {
                                    easyModeVM.RemoveSelector(videoItemVM);
                                }

                                EasyModeVideoItemViewModel EMvideoItemVM = videoItemVM as EasyModeVideoItemViewModel;
                                if (EMvideoItemVM != null && EMvideoItemVM.FadeInTransition.IsSelected)
                                {
                                    easyModeVM.RemoveSelector(EMvideoItemVM.FadeInTransition);
                                }
                            }

                            // The previous neighbour is read before removal, while the child still
                            // links to it.
                            previous = (Children[removeIndex] as EasyModeNoEasyItemViewModel).PreviousItem;
                            Children[removeIndex].Dispose();
                            Children.RemoveAt(removeIndex);

                            // If the removed child was the last one, the child that is now last
                            // shows its transition if it is the placeholder.
                            if (removeIndex == Children.Count)
                            {
                                EasyModeEmptyVideoItemViewModel emptyItemModel = Children[removeIndex - 1] as EasyModeEmptyVideoItemViewModel;
                                if (emptyItemModel != null)
                                {
                                    emptyItemModel.IsShowTransition = true;
                                }
                            }

                            // The child that moved into removeIndex, the former next item, is
                            // refreshed. If that child is the placeholder, its fade-in transition
                            // loses its data model.
                            if (removeIndex >= 0 && removeIndex < Children.Count)
                            {
                                EasyModeNoEasyItemViewModel noEasyItemVM = Children[removeIndex] as EasyModeNoEasyItemViewModel;
                                if (noEasyItemVM != null)
                                {
                                    noEasyItemVM.AudioItem.Update();
                                    noEasyItemVM.VideoItem.IsShowTransition = true;
                                    if (noEasyItemVM is EasyModeEmptyVideoItemViewModel)
                                    {
                                        noEasyItemVM.FadeInTransition.DataModel = null;
                                    }

                                    noEasyItemVM.TextItem.Update();
                                }
                            }

                            if (previous != null)
                            {
                                ((EasyModeVideoItemViewModel)previous).UpdateNearItems();
                            }

                            // Queues a seek to the end of the previous item, or to 0 when there
                            // was none.
                            ApplyCurrentTimeRuleOfVideoTrack(previous);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    {
                        // Walks backwards so RemoveAt does not shift the children still to visit.
                        // Every child except the placeholder is deselected, disposed and removed.
                        for (int i = Children.Count - 1; i >= 0; i--)
                        {
                            if (!(Children[i] is EasyModeEmptyVideoItemViewModel))
                            {
                                EasyModeVideoItemViewModel childModel = Children[i] as EasyModeVideoItemViewModel;
                                if (childModel.IsSelected)
                                {
                                    easyModeVM.RemoveSelector(childModel);
                                }

                                if (childModel.FadeInTransition.IsSelected)
                                {
                                    easyModeVM.RemoveSelector(childModel.FadeInTransition);
                                }

                                Children[i].Dispose();
                                Children.RemoveAt(i);
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    // A move only raises a Children notification; no child is rebuilt.
                    OnPropertyChanged("Children");
                    break;
            }

            // Renumbers after every change so earlier children get higher values: with three
            // children the ZIndex values are 3, 2 and 1.
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].ZIndex = Children.Count - i;
            }
        }


        private void TextTrack_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Only Add does anything, and only for e.NewItems[0], whose effects are applied
                // through the text track.
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems.Count > 0)
                        {
                            VisualItem newDataModel = e.NewItems[0] as VisualItem;
                            ApplyAllEffect(newDataModel);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    break;
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    break;
            }
        }

        private void AudioTrack_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // As with the text track, only Add acts, applying effects for the first new audio
                // item.
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems.Count > 0)
                        {
                            VisualItem newDataModel = e.NewItems[0] as VisualItem;
                            ApplyAllEffect(newDataModel);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    break;
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    break;
            }
        }

        private void HandleEditingLoadEvent(EditingLoadedEventArgs arg)
        {
            // Runs after the editing-loaded event, when the text track's items are in place.
            ResetTextItem();
        }

        public AudioItem CreateReplacementSourceAudioItem(VisualItem sourceItem)
        {
            List<VisualItem> items = new List<VisualItem>();
            items.Add(sourceItem);
            List<VisualItem> audioItems = CreateAudioItems(items);

            // Returns null unless exactly one audio item came back, which happens only when the
            // source has an audio stream with a positive valid length.
            if (audioItems.Count == 1)
            {
                return audioItems.First() as AudioItem;
            }

            return null;
        }

        protected List<VisualItem> CreateAudioItems(List<VisualItem> sItems)
        {
            List<VisualItem> items = new List<VisualItem>();

            AudioItem newItem = null;

            // Running total of how far later items must move because earlier audio items ran
            // longer than their video; it is added to each following source item's StartTime.
            long shiftTimeByFadeEffect = 0;
            foreach (VisualItem i in sItems)
            {
                SourceItem sourceitem = i as SourceItem;

                if (sourceitem != null)
                {
                    SelleVan.Assets.Interface.IMediaAsset media = sourceitem.AssetID.MediaAsset;
                    // This changes the source item itself, and it applies to every SourceItem,
                    // including those with no audio.
                    sourceitem.StartTime += shiftTimeByFadeEffect;

                    if (media != null && media.HasAudioStream)
                    {
                        long leftOffsetTime = sourceitem.LeftOffset;
                        long duration = sourceitem.Duration;
                        // Frames of audio available after the left offset: 300 stream frames with
                        // a left offset of 50 leave 250.
                        long validLength = RefTime.DurationToFrameCount(media.AudioStreamDuration, sourceitem.FrameRate) - leftOffsetTime;

                        if (validLength > 0)
                        {
                            long rightOffsetTime;
                            rightOffsetTime = sourceitem.RightOffset;
                            // A zero right offset stays 0. A positive one becomes 0 when the audio
                            // fits inside the item's duration, or the excess when it does not: 250
                            // valid frames against a duration of 200 give 50.
                            if (rightOffsetTime > 0)
                            {
                                if (validLength <= duration)
                                {
                                    rightOffsetTime = 0;
                                }
                                else
                                {
                                    rightOffsetTime = validLength - duration;
                                }
                            }

                            newItem = new AudioItem(media.ID, sourceitem.StartTime, sourceitem.FrameRate, leftOffsetTime,
                                rightOffsetTime);
                            newItem.Label = media.Label2;
                            // The source and audio items are linked to each other in both
                            // directions, and the audio item copies the source's selection.
                            newItem.LinkedItem = sourceitem;
                            sourceitem.LinkedItem = newItem;
                            newItem.IsSelected = sourceitem.IsSelected;
                            items.Add(newItem);

                            // If the audio item ends up longer than its source, for example 220
                            // against 200, every later source item starts 20 frames later.
                            if (newItem.Duration > sourceitem.Duration)
                            {
                                shiftTimeByFadeEffect += (newItem.Duration - sourceitem.Duration);
                            }
                        }
                    }
                }
            }

            return items;
        }

        private void ResetTextItem(bool isClear = false)
        {
            // Detaches every attached text view model before the list is cleared, so no child
            // keeps a stale text item.
            foreach (EasyModeTextItemViewModel item in _validTextItems)
            {
                OnRemoveTextItem(item);
            }

            _validTextItems.Clear();

            if (!isClear)
            {
                foreach (VisualItem item in _textTrack.ReadOnlyItems)
                {
                    OnAddTextItem(item);
                }
            }
        }

        private void OnAddTextItem(VisualItem item)
        {
            if (item == null)
            {
                return;
            }

            // Relies on Children being ordered by start time; the foreach casts every child to
            // EasyModeNoEasyItemViewModel.
            foreach (EasyModeNoEasyItemViewModel noEasyVM in Children)
            {
                //When textItem is cross video item, the textItem should be updated.
                if ((item.StartTime <= noEasyVM.StartTime && item.StartTime + item.Duration > noEasyVM.StartTime)
                    || (item.StartTime < noEasyVM.StartTime + noEasyVM.Duration && item.StartTime + item.Duration >= noEasyVM.StartTime + noEasyVM.Duration)
                    || (noEasyVM.StartTime <= item.StartTime && noEasyVM.StartTime + noEasyVM.Duration > item.StartTime))
                {
                    // The placeholder never takes a text item. One text item can attach to several
                    // children, and each of them is recorded.
                    if (!(noEasyVM is EasyModeEmptyVideoItemViewModel))
                    {
                        noEasyVM.TextItem.SetTextItem(item);
                        _validTextItems.Add(noEasyVM.TextItem);
                    }
                }

                // Stops at the first child that starts at or after the text's end; for text
                // 50..150, a child starting at 200 ends the scan.
                if (noEasyVM.StartTime >= item.StartTime + item.Duration)
                {
                    return;
                }
            }
        }

        private void OnRemoveTextItem(EasyModeTextItemViewModel item)
        {
            if (item == null)
            {
                return;
            }

            // Clears the view model's text item, so the child no longer shows text.
            item.SetTextItem(null);
        }

        private void ApplyCurrentTimeRuleOfVideoTrack(EasyModeVisualItemViewModel targetItem)
        {
            EasyModeViewModel easyModeVM = EditingViewSolution.EditViewModel.CurrentEasyModel;
            long seekPos = 0;
            if (targetItem != null)
            {
                // The seek target is the end of targetItem, or 0 when it is null; it is queued,
                // not applied here.
                seekPos = targetItem.StartTime + targetItem.Duration;
            }

            easyModeVM.NeedToSeekPosList.Add(seekPos);
        }

        protected override void ApplyAllEffect(VisualItem appliedItem)
        {
            // Anything that is neither an AudioItem nor a TextItem is handled by the video track,
            // and that includes null.
            bool isAudio = appliedItem is AudioItem;
            bool isText = appliedItem is TextItem;
            bool isVideo = !(isAudio || isText);

            Track track = null;
            if (isVideo)
            {
                track = _videoTrack;
            }
            else if (isAudio)
            {
                track = _audioTrack;
            }
            else if (isText)
            {
                track = _textTrack;
            }

            if (track != null)
            {
                track.ApplyAllEffect(appliedItem);
            }
        }

        private ObservableCollection<MenuItemSource> ConstructMenu()
        {
            // The null entry sits between the paste command and the two fit commands; the second
            // fit command belongs to the parent's music track.
            return new ObservableCollection<MenuItemSource>
                   {
                       new MenuItemSource(Strings.EditingUIClipMenuPaste, EasyModeCommands.PasteItemsCommand, false),
                       null,
                       new MenuItemSource(Strings.EditingUIStoryboardMenuItemFitSlideshowToAudio, IFitSlideshowToAudioCommand, false),
                       new MenuItemSource(Strings.EditingUIStoryboardMenuItemFitAudioToSlideshow, this.FindParent<EasyModeViewModel>().MusicTrack.IFitAudioToSlideshowCommand, false)
                   };
        }

        private bool IsCanFitSlideshowToAudio()
        {
            EasyModeViewModel easyModeViewModel = this.FindParent<EasyModeViewModel>();
            // The fit is offered only when both tracks have length, their lengths differ and every
            // video item is an image.
            if (easyModeViewModel.VideoTrack.Duration == 0 || easyModeViewModel.MusicTrack.Duration == 0)
            {
                return false;
            }

            if (easyModeViewModel.VideoTrack.Duration == easyModeViewModel.MusicTrack.Duration)
            {
                return false;
            }

            foreach (VisualItem videoItem in DataModel.ReadOnlyItems)
            {
                if (videoItem.ItemType != ItemType.Image)
                {
                    return false;
                }
            }

            return true;
        }

        private void InitFitSlideshowToMusicData()
        {
            // The lists are refilled only when the durations differ; otherwise they keep their
            // earlier contents.
            if (this.FindParent<EasyModeViewModel>().MusicTrack.Duration != Duration)
            {
                if (_imageList == null)
                {
                    _imageList = new List<ImageItem>();
                }

                _imageList.Clear();

                if (_imageFrameCount == null)
                {
                    _imageFrameCount = new List<long>();
                }

                _imageFrameCount.Clear();

                foreach (VisualItem videoItem in DataModel.ReadOnlyItems)
                {
                    if (videoItem.ItemType == ItemType.Image)
                    {
                        _imageList.Add(videoItem as ImageItem);
                        _imageFrameCount.Add(((ImageItem)videoItem).Duration);
                    }
                }
            }
        }

        private void FitSlideshowToMusic()
        {
            EasyModeViewModel easyModeViewModel = this.FindParent<EasyModeViewModel>();

            long duration = easyModeViewModel.MusicTrack.Duration;

            // Nothing happens when the music and video are already the same length.
            if (duration != Duration)
            {
                InitFitSlideshowToMusicData();

                // Returns before the history step and BeginUpdate, so nothing is left open.
                if (_imageList.Count == 0)
                {
                    return;
                }

                EditingViewSolution.Current.History.Start("Fit slideshow to music", EditingViewSolution.OnTimelineChanged);
                // Paired with the EndUpdate near the end of this method, so the track is updated
                // in one batch.
                _videoTrack.BeginUpdate();

                // For music of 1000 frames, video of 900 and three images, the delta is 100, each
                // image gets 33 and the remainder is 1, so the first image gets 34.
                long deltaDuration = duration - Duration;
                long deltaDurationPerImage = deltaDuration / _imageList.Count;
                long lastImageDeltaDuration = deltaDuration % _imageList.Count;

                // Growing branch. Narration keeps its position relative to the image it started
                // in, using that image's index and the offset into it.
                if (deltaDuration >= 0)
                {
                    int narrationIndex = -1;
                    long oldOffset = -1;
                    long oldNarrationStartTime = -1;
                    if (easyModeViewModel.NarrationTrack != null && easyModeViewModel.NarrationTrack.DataModel.ReadOnlyItems.Count > 0)
                    {
                        oldNarrationStartTime = easyModeViewModel.NarrationTrack.DataModel.ReadOnlyItems[0].StartTime;

                        // A narration start before the first image maps to image 0, and a start
                        // after the last image maps to the last image.
                        if (oldNarrationStartTime <= _imageList[0].StartTime)
                        {
                            narrationIndex = 0;
                        }
                        else if (oldNarrationStartTime >= _imageList[_imageList.Count - 1].StartTime + _imageList[_imageList.Count - 1].Duration)
                        {
                            narrationIndex = _imageList.Count - 1;
                        }
                        else
                        {
                            for (int i = 0; i < _imageList.Count; i++)
                            {
                                if (oldNarrationStartTime >= _imageList[i].StartTime && oldNarrationStartTime < _imageList[i].StartTime + _imageList[i].Duration)
                                {
                                    narrationIndex = i;
                                    break;
                                }
                            }
                        }

                        if (narrationIndex >= 0)
                        {
                            oldOffset = oldNarrationStartTime - _imageList[narrationIndex].StartTime;
                        }
                    }

                    foreach (VisualItem videoItem in _videoTrack.ReadOnlyItems)
                    {
                        if (videoItem.ItemType == ItemType.Image)
                        {
                            long newDuration = deltaDurationPerImage;
                            // The remainder goes one extra frame at a time to the first images in
                            // track order; Trim receives the change in length, not the new length.
                            if (lastImageDeltaDuration > 0)
                            {
                                newDuration++;
                                lastImageDeltaDuration--;
                            }

                            _videoTrackOperaton.Trim(videoItem, newDuration, false, true);
                        }
                    }

                    if (narrationIndex >= 0)
                    {
                        // The image's new start plus the recorded offset gives the narration's new
                        // start, never below 0.
                        long newNarrationStartTime = _imageList[narrationIndex].StartTime + oldOffset;
                        if (newNarrationStartTime < 0)
                        {
                            newNarrationStartTime = 0;
                        }

                        easyModeViewModel.NarrationTrack.DataModel.BeginUpdate();
                        // Every narration item moves by the same amount, so their spacing is kept.
                        // Narration at 250 inside an image at 200 has an offset of 50; if the
                        // image moves to 230, the new start is 280 and every item moves 30 later.
                        long offset = oldNarrationStartTime - newNarrationStartTime;
                        foreach (VisualItem item in easyModeViewModel.NarrationTrack.DataModel.ReadOnlyItems)
                        {
                            item.StartTime -= offset;
                        }
                        easyModeViewModel.NarrationTrack.DataModel.EndUpdate();
                    }
                }
                else
                {
                    // Shrinking branch: at 29.97 fps the minimum is ceil(59.94) = 60 frames.
                    long minImageDuration = (long)Math.Ceiling(easyModeViewModel.FrameRate * MIN_FIT_SLIDESHOW_PICTURE_DURATION);
                    if (_offsetList == null)
                    {
                        _offsetList = new List<long>();
                    }
                    _offsetList.Clear();
                    //Sum up reducible duration.
                    long reducibleDuration = 0;
                    // Only frames above the minimum count as reducible: with frame counts [100,
                    // 61, 90] and a minimum of 60, that is 40 + 1 + 30 = 71.
                    foreach (long frameCount in _imageFrameCount)
                    {
                        if (frameCount > minImageDuration)
                        {
                            reducibleDuration += frameCount - minImageDuration;
                        }
                    }

                    //Determine mode.
                    if (Math.Abs(reducibleDuration) < Math.Abs(deltaDuration))
                    {
                        // When the images cannot lose enough frames, a dialog chooses between
                        // cutting, going below the minimum, or fitting the music instead. If it is
                        // cancelled, no track change is made here, but the music fades below are
                        // still rebuilt.
                        FitSlideshowToMusicSelectionDlg dlg = new FitSlideshowToMusicSelectionDlg();
                        if (dlg.ShowDialog() == true)
                        {
                            switch (dlg.Mode)
                            {
                                case FitSlideshowMode.CutOff:
                                    FitSlideshowCutClips(minImageDuration);
                                    break;
                                case FitSlideshowMode.ReduceDuration:
                                    FitSlideshowReduceDuration(deltaDuration, minImageDuration);
                                    break;
                                case FitSlideshowMode.FitMusic:
                                    if (easyModeViewModel.MusicTrack.IFitAudioToSlideshowCommand.CanExecute(null))
                                    {
                                        easyModeViewModel.MusicTrack.IFitAudioToSlideshowCommand.Execute(null);
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < _imageList.Count; i++)
                        {
                            _offsetList.Add(0);
                        }

                        //Distribute image duration.
                        int j = 0;
                        // Takes one frame at a time, round-robin, from images still above the
                        // minimum until the deficit is gone. For [100, 61, 90], a minimum of 60
                        // and a delta of -5, the offsets become [-2, -1, -2]; the loop ends
                        // because the reducible frames cover the deficit.
                        while (deltaDuration < 0)
                        {
                            int index = j % _imageFrameCount.Count;

                            if (_imageFrameCount[index] > minImageDuration)
                            {
                                _imageFrameCount[index]--;
                                deltaDuration++;
                                _offsetList[index]--;
                            }

                            j++;
                        }

                        //Set duration.
                        for (int i = 0; i < _imageList.Count; i++)
                        {
                            _videoTrackOperaton.Trim(_imageList[i], _offsetList[i], false, true);
                        }
                    }
                }

                // After either branch, every music fade is removed and rebuilt from the new
                // layout.
                foreach (EasyModeMusicItemViewModel item in easyModeViewModel.MusicTrack.Children)
                {
                    item.RemoveTransition(item.FadeInTransition);
                    item.RemoveTransition(item.FadeOutTransition);
                }

                for (int i = 0; i < easyModeViewModel.MusicTrack.Children.Count; i++)
                {
                    EasyModeMusicItemViewModel item = easyModeViewModel.MusicTrack.Children[i] as EasyModeMusicItemViewModel;
                    // An item that directly follows another gets a cross-fade in; any other item
                    // gets a plain fade-in.
                    if (item.PreviousItem == null || item.PreviousItem.StartTime + item.PreviousItem.Duration != item.StartTime)
                    {
                        TransitionItem trans = TimelineHelper.CreateFadeInTransition(easyModeViewModel.FrameRate);
                        item.AddTransition(trans, TransitionType.FadeIn);
                    }
                    else
                    {
                        TransitionItem trans = TimelineHelper.CreateCrossFadeTransition(easyModeViewModel.FrameRate);
                        item.AddTransition(trans, TransitionType.FadeIn);
                    }

                    // A fade-out is added only where no item starts exactly at this item's end.
                    if (item.NextItem == null || item.NextItem.StartTime != item.StartTime + item.Duration)
                    {
                        TransitionItem trans = TimelineHelper.CreateFadeOutTransition(easyModeViewModel.FrameRate);
                        item.AddTransition(trans, TransitionType.FadeOut);
                    }
                }

                _videoTrack.EndUpdate();
                // Commits after EndUpdate, so everything from the trims to the fades is one undo
                // step.
                EditingViewSolution.Current.History.Commit();
            }
        }

        private void FitSlideshowCutClips(long minImageDuration)
        {
            // Every image above the minimum is cut down to it. Frames [100, 40] with a minimum of
            // 60 give offsets [-40, 0]. _offsetList is empty here, so it lines up with _imageList.
            for (int i = 0; i < _imageList.Count; i++)
            {
                if (_imageFrameCount[i] <= minImageDuration)
                {
                    _offsetList.Add(0);
                }
                else
                {
                    _offsetList.Add(minImageDuration - _imageFrameCount[i]);
                    _imageFrameCount[i] = minImageDuration;
                }
            }

            for (int i = 0; i < _imageList.Count; i++)
            {
                _videoTrackOperaton.Trim(_imageList[i], _offsetList[i], false, true);
            }

            EasyModeViewModel easyModeViewModel = this.FindParent<EasyModeViewModel>();
            // If the video is still longer than the music, it is cut at the music's length and the
            // part past that point is shift-removed.
            if (easyModeViewModel.VideoTrack.Duration > easyModeViewModel.MusicTrack.Duration)
            {
                long cutValidTime = easyModeViewModel.MusicTrack.Duration;

                //Execute Cut action.
                _videoTrackOperaton.Cut(cutValidTime);

                //Execute ShiftRemove action.
                _videoTrackOperaton.VideoTrack.ShiftRemove(easyModeViewModel.MusicTrack.Duration, easyModeViewModel.VideoTrack.Duration - easyModeViewModel.MusicTrack.Duration);
            }
        }

        private void FitSlideshowReduceDuration(long deltaDuration, long minImageDuration)
        {
            // First brings every image down to the minimum and reduces the deficit by the frames
            // removed. Frames [100, 60], a minimum of 60 and a delta of -70 leave offsets [-40, 0]
            // and a delta of -30.
            for (int i = 0; i < _imageList.Count; i++)
            {
                if (_imageFrameCount[i] <= minImageDuration)
                {
                    _offsetList.Add(0);
                }
                else
                {
                    _offsetList.Add(minImageDuration - _imageFrameCount[i]);
                    deltaDuration += (_imageFrameCount[i] - minImageDuration);
                    _imageFrameCount[i] = minImageDuration;
                }
            }

            int index = 0;
            // Then removes one frame at a time, round-robin, from each image that is still above
            // MIN_DURATION. The example above takes 15 from each image, giving offsets [-55, -15].
            while (deltaDuration < 0)
            {
                int insert = index % _imageFrameCount.Count;

                if (_imageFrameCount[insert] > MIN_DURATION)
                {
                    _imageFrameCount[insert]--;
                    deltaDuration++;
                    _offsetList[insert]--;
                }

                index++;
            }

            for (int i = 0; i < _imageList.Count; i++)
            {
                _videoTrackOperaton.Trim(_imageList[i], _offsetList[i], false, true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only on the disposing path: the three track handlers and the loaded-event handler
            // are removed, the text list is cleared and the operation is disposed before the base
            // class runs.
            if (disposing)
            {
                _videoTrack.ReadOnlyItems.CollectionChanged -= VideoTrack_CollectionChanged;
                _audioTrack.ReadOnlyItems.CollectionChanged -= AudioTrack_CollectionChanged;
                _textTrack.ReadOnlyItems.CollectionChanged -= TextTrack_CollectionChanged;
                EditingSolution.GetEvent<EditingLoadedEvent>().Unsubscribe(HandleEditingLoadEvent);
                _validTextItems.Clear();
                _videoTrackOperaton.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
