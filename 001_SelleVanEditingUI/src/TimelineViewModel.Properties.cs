/*
 * Supplies the timeline view model's selection-driven commands (audio fades, effect removal,
 * waveform toggling), the enable checks a command layer can query before running them, and the
 * zoom, viewport and time-cursor properties backed by WPF dependency properties. Commands read the
 * shared SelectItems list and wrap their edits in one UndoHistory Start/Commit pair so a whole
 * batch undoes as a single step. Zooming runs as a chain: ZoomBarValue sets Zoom to two to that
 * power, the Zoom coerce callback first records the view's centre time and whether the time cursor
 * is on screen, and the change callback then uses those values to choose how TimelineEventHelper
 * scrolls. A ScrollViewer's ScrollChanged event is mirrored into ViewHorizontalOffset and
 * ViewViewportWidth so bindings can follow the visible range without touching the control.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ellemex.License;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;
using SelleVan.Assets.Interface;

namespace SelleVan.EditingUI
{
    public partial class TimelineViewModel : TreeViewItemViewModel, IMagneticObject<long>, IMovieView
    {
        /// <summary>
        /// Fades in every selected audio item that allows it, as one undo step. It does nothing
        /// unless the fade-in check passes and the MOVIE_TRACKNUMBER limitation value is above
        /// zero.
        /// </summary>
        private void DoSelectedAudioFadeIn()
        {
            if (IsCanDoSelectedAudioFadeIn())
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.MOVIE_TRACKNUMBER, false, true) <= 0)
                    return;
                // The undo group is opened only after both guards pass, so an early return never
                // leaves an unbalanced Start without a Commit.
                UndoHistory.Start("DoSelectedAudioFadeIn", EditingViewSolution.OnTimelineChanged);
                // Iterates over a ToList copy of the selection, so a DoFadeIn that changes
                // SelectItems cannot break the loop; each item is tested again because a mixed
                // selection may hold items that cannot fade.
                foreach (VisualItemViewModel item in SelectItems.ToList())
                {
                    var audio = item as AudioItemViewModel;
                    if (audio != null && audio.IsCanDoFadeIn())
                    {
                        audio.DoFadeIn();
                    }
                }
                UndoHistory.Commit();
            }
        }

        /// <summary>
        /// True as soon as one selected item is an AudioItemViewModel whose IsCanDoFadeOut is true;
        /// a null or empty selection, or one with only non-audio items, gives false.
        /// </summary>
        private bool IsCanDoSelectedAudioFadeOut()
        {
            if (SelectItems != null && SelectItems.Count > 0)
            {
                foreach (var item in SelectItems)
                {
                    var audio = item as AudioItemViewModel;
                    if (audio != null && audio.IsCanDoFadeOut())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors DoSelectedAudioFadeIn for fade-out: the same guard order, one undo group, and a
        /// snapshot of the selection.
        /// </summary>
        private void DoSelectedAudioFadeOut()
        {
            if (IsCanDoSelectedAudioFadeOut())
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.MOVIE_TRACKNUMBER, false, true) <= 0)
                    return;
                UndoHistory.Start("DoSelectedAudioFadeOut", EditingViewSolution.OnTimelineChanged);
                foreach (VisualItemViewModel item in SelectItems.ToList())
                {
                    var audio = item as AudioItemViewModel;
                    if (audio != null && audio.IsCanDoFadeOut())
                    {
                        audio.DoFadeOut();
                    }
                }
                UndoHistory.Commit();
            }
        }

        /// <summary>
        /// Removes all custom effects from the selected source items inside one undo step, whose
        /// label depends on whether black-bar removal is being undone.
        /// </summary>
        private void DeleteAllEffects()
        {
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.MOVIE_TRACKNUMBER, false, true) <= 0)
                return;
            // A first pass picks the undo label before UndoHistory.Start, because Start takes the
            // label and it cannot change once the group is open. If any selected source has a
            // visible pillar-box effect, the label becomes "UndoRidBlackBars" and the flag is set
            // for the property-panel refresh below.
            bool isRidBlackEdge = false;
            string Item = "Remove All Custom Effects";
            if (SelectItems != null && SelectItems.Count > 0)
            {
                foreach (var item in SelectItems)
                {
                    var source = item as SourceItemViewModel;
                    if (source != null && source.IsExistVisiablePillarBoxEffect)
                    {
                        Item = "UndoRidBlackBars";
                        isRidBlackEdge = true;
                    }
                }
            }
            UndoHistory.Start(Item, EditingViewSolution.OnTimelineChanged);
            // Only sources that actually hold custom effects are cleared, so items with none add
            // nothing to the undo group.
            if (SelectItems != null && SelectItems.Count > 0)
            {
                foreach (var item in SelectItems)
                {
                    var source = item as SourceItemViewModel;
                    if (source != null && source.ReadOnlyCustomEffects.Count > 0)
                    {
                        source.RemoveAllCustomEffects();
                    }
                }
            }
            // The property panel is refreshed while the undo group is still open, before Commit,
            // so that refresh runs inside the same recorded step.
            if (isRidBlackEdge && EditingViewSolution.EditViewModel.PropertyViewModel != null)
            {
                EditingViewSolution.EditViewModel.PropertyViewModel.UpdatePropertiesForRidBlackBars(false, true);
            }
            UndoHistory.Commit();
        }

        /// <summary>
        /// Removal is offered when some selected source has custom effects, unless a selected video
        /// source has IsRidBlackEdge set. That source forces false and ends the loop, even if an
        /// earlier item had already set true.
        /// </summary>
        private bool IsCanDeleteAllEffects()
        {
            bool IsCan = false;
            if (SelectItems != null && SelectItems.Count > 0)
            {
                foreach (var item in SelectItems)
                {
                    var source = item as SourceItemViewModel;
                    if (source != null && source.GroupType == Editing.ItemGroupType.GT_VIDEO && source.IsRidBlackEdge)
                    {
                        IsCan = false;
                        break;
                    }
                    if(source != null && source.ReadOnlyCustomEffects.Count > 0)
                    {
                        IsCan = true;
                    }
                }
            }
            return IsCan;
        }

        /// <summary>
        /// Flips IsWaveFormVisible on each selected audio item separately, so a mixed selection
        /// stays mixed; CanSetAudioWaveForm only enables the command when all states match.
        /// </summary>
        private void ShowAudioWaveForm()
        {
            if (SelectItems != null && SelectItems.Count > 0)
            {
                foreach (var item in SelectItems)
                {
                    var audio = item as AudioItemViewModel;
                    if (audio != null)
                    {
                        audio.IsWaveFormVisible = !audio.IsWaveFormVisible;
                    }
                }
            }
        }

        /// <summary>
        /// Enabled only when at least one audio item is selected and every selected audio item
        /// shows the same waveform state. A first base effect that is a RubberBandingViewModel not
        /// in rubber-banding view disables it at once.
        /// </summary>
        private bool CanSetAudioWaveForm()
        {
            if (SelectItems != null && SelectItems.Count > 0)
            {
                // Holds the waveform state of the first audio item met. It stays null when no
                // audio item is selected, and the method then returns false.
                bool? select = null;
                foreach (var item in SelectItems)
                {
                    var audio = item as AudioItemViewModel;
                    if (audio != null)
                    {
                        RubberBandingViewModel rubber = audio.ReadOnlyBaseEffects[0] as RubberBandingViewModel;
                        if (rubber != null && !rubber.IsRubberBandingView)
                        {
                            return false;
                        }
                        else if (!select.HasValue)
                        {
                            select = audio.IsWaveFormVisible;
                        }
                        else if (audio.IsWaveFormVisible != select.Value)
                        {
                            return false;
                        }
                    }
                }
                if (select.HasValue)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Called with the time range of dropped assets, where start must not exceed end. When the
        /// time cursor lies outside [start, end), the selection is cleared and a time change from
        /// CurrentTime to start is published.
        /// </summary>
        internal void OnAssetsDropped(long start, long end)
        {
            // An inverted range fails the assertion in debug builds; in every build the call then
            // returns without publishing anything.
            if (start > end)
            {
                Debug.Assert(start <= end);
                return;
            }
            if (CurrentTime < start || CurrentTime >= end)
            {
                // An ItemSelected action with a null item and -1 indexes acts as the deselect
                // signal; it is sent before the time-change event.
                EditingSolution.GetEvent<ItemActionEvent>().Publish(new ItemActionEventArgs(ItemAction.ItemSelected, null, -1, -1));
                EditingSolution.GetEvent<MovieTimeShowChangedEvent>().Publish(new MovieTimeShowChangedEventArgs(CurrentTime, start));
            }
        }

        /// <summary>
        /// Refreshes thumbnails on every source item across all tracks, including linked audio
        /// tracks, whose AssetID equals the given id; other items are left alone.
        /// </summary>
        private void VerifyItemsAssetExistence(SelleVan.Assets.Interface.AssetId assetID)
        {
            foreach (VisualItemViewModel item in this.AllTrackItems)
            {
                SourceItemViewModel sourceItem = item as SourceItemViewModel;
                if ((sourceItem != null) && (assetID == sourceItem.AssetID))
                {
                    sourceItem.ItemEventHelper.UpdateThumbnails();
                }
            }
        }

        /// <summary>
        /// While a speed change is in progress, keeps the time cursor inside the selected item's
        /// last-frame-inclusive range [StartTime, StartTime + Duration - 1]. Example with StartTime
        /// 100 and Duration 50: cursor 30 moves to 100, cursor 160 moves to 149, and cursor 120
        /// with _speedChangingPosition 200 moves to min(200, 149) = 149.
        /// </summary>
        public void MakeTimeCursorInItem(VisualItemViewModel item)
        {
            if (_isSpeedChanging == true)
            {
                if (item.IsSelected)
                {
                    if (CurrentTime < item.StartTime)
                    {
                        CurrentTime = item.StartTime;
                    }
                    else if (CurrentTime >= (item.StartTime + item.Duration))
                    {
                        CurrentTime = item.StartTime + item.Duration - 1;
                    }
                    else
                    {
                        long temp = Math.Min(_speedChangingPosition, item.StartTime + item.Duration - 1);
                        // CurrentTime is written only when it would change, so no needless
                        // dependency-property change runs during a drag.
                        if (temp != CurrentTime)
                        {
                            CurrentTime = temp;
                        }                        
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Reports whether CurrentTime lies inside the visible time range of the content
        /// ScrollViewer, both ends included. Both edges are rounded to the timeline's UI width grid
        /// first and then turned into times at the current Zoom. If the named ScrollViewer is not
        /// found, the result is false.
        /// </summary>
        internal bool DetectTimeCursorVisible()
        {
            ScrollViewer sv = timelineCtrl.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;
            if (sv != null)
            {
                double temp = TimeLineConstant.GetRoundUIWidthFromUIWidth(Zoom, sv.HorizontalOffset);
                long viewStart = TimeLineConstant.ConvertUIWidthToTime(Zoom, temp);
                double temp1 = TimeLineConstant.GetRoundUIWidthFromUIWidth(Zoom, sv.HorizontalOffset + sv.ViewportWidth);
                long viewEnd = TimeLineConstant.ConvertUIWidthToTime(Zoom, temp1);
                if (CurrentTime >= viewStart && CurrentTime <= viewEnd)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True while any asynchronous item additions are counted as pending.
        /// </summary>
        internal bool IsAddingAsyn
        {
            get { return AddingAsynItemCount > 0; }
        }

        /// <summary>
        /// Raises a change notification on every set, even when the same helper is assigned again.
        /// </summary>
        public TimelineEventHelper TimelineEventHelper
        {
            get { return _tlEventHelper; }
            set
            {
                _tlEventHelper = value;
                OnPropertyChanged("TimelineEventHelper");
            }
        }

        internal TimeBarEventHelper TBHelper
        {
            get { return _tbHelper; }
        }

        /// <summary>
        /// Keeps the view model's height and the data model's height in step; the model is written
        /// only when a model exists and its value differs, but the notification is raised on every
        /// set.
        /// </summary>
        public TrackHeight Height
        {
            get { return _height; }
            set
            {
                _height = value;
                if (_model != null && _model.Height != value)
                {
                    _model.Height = value;
                }
                OnPropertyChanged("Height");
            }
        }

        internal Timeline DataModel
        {
            get { return _model; }
        }

        /// <summary>
        /// Forwards to the data model's history, so _model must be set before any command opens an
        /// undo group.
        /// </summary>
        public History UndoHistory
        {
            get { return _model.UndoHistory; }
        }        

        /// <summary>
        /// Only the first selected item decides. If it is a Transition or Graphic asset, copy is
        /// disabled even when later selected items could be copied; an empty selection also
        /// disables it.
        /// </summary>
        public bool IsCopyItemsEnable
        {
            get
            {
                if (_selectItems.Count <= 0)
                    return false;
                
                if (_selectItems[0].AssetType == AssetType.Transition || _selectItems[0].AssetType == AssetType.Graphic)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Deletion is blocked when the effect item with selected keyframes has any sticky keyframe
        /// among them; otherwise it only needs a non-empty selection.
        /// </summary>
        public bool IsCanDeleteItems
        {
            get
            {
                EffectItemViewModel effectItem = GetKeyFrameSelectedEffectItem();
                if(effectItem != null)
                {
                    List<KeyFrame> selectedKeyFrames = effectItem.GetSelectedKeyFramesInteral();
                    if(selectedKeyFrames != null && selectedKeyFrames.Count > 0)
                    {
                        foreach(KeyFrame keyframe in selectedKeyFrames)
                        {
                            if(keyframe.IsSticky)
                            {
                                return false;
                            }
                        }
                    }
                }
                return _selectItems.Count > 0;
            }
        }

        public List<MenuItemSource> AddTrackActions
        {
            get { return _addTrackActions; }
        }

        /// <summary>
        /// Applies the same sticky-keyframe block as delete, then falls back to the copy rule, so
        /// cut is never enabled where copy is not.
        /// </summary>
        public bool IsCutItemsEnable
        {
            get
            {
                EffectItemViewModel effectItem = GetKeyFrameSelectedEffectItem();
                if (effectItem != null)
                {
                    List<KeyFrame> selectedKeyFrames = effectItem.GetSelectedKeyFramesInteral();
                    if (selectedKeyFrames != null && selectedKeyFrames.Count > 0)
                    {
                        foreach (KeyFrame keyframe in selectedKeyFrames)
                        {
                            if (keyframe.IsSticky)
                            {
                                return false;
                            }
                        }
                    }
                }
                return IsCopyItemsEnable;
            }
        }

        /// <summary>
        /// What can be pasted follows the last copy format: copied items when it is Item, otherwise
        /// copied keyframes.
        /// </summary>
        public bool IsPasteItemsEnable
        {
            get
            {
                if(_copyFormat == CopyFormat.Item)
                    return _copyItems.Count > 0;
                return _copyKeyframes.Count > 0;
            }
        }

        public CopyFormat CopyFormat 
        {
            get { return _copyFormat; }
        }

        /// <summary>
        /// Checks that pasting copied items at the time cursor would land only on free spots. Jump
        /// mode skips every check, and copied groups whose source track is no longer on the
        /// timeline are ignored.
        /// </summary>
        internal bool CanItemsPaste(TrackViewModel targetTrack, TrackOperateMode mode)
        {
            if (_copyFormat != CopyFormat.Item)
                return false;
            if (mode == TrackOperateMode.Jump)
                return true;
            List<TrackViewModel> tracks = GetAllTracks();
            foreach (KeyValuePair<TrackViewModel, List<VisualItem>> pair in _copyItems)
            {
                if (tracks.Contains(pair.Key))
                {
                    TrackViewModel track = pair.Key;
                    // A locked target track refuses the whole paste, not just its own items.
                    if (track.IsLocked)
                        return false;
                    double offset = 0.0;
                    foreach (VisualItem item in pair.Value)
                    {
                        // Each copied item's StartTime is added to CurrentTime to get its paste
                        // position. An existing child blocks it when it covers that point in the
                        // half-open range [StartTime, StartTime + Duration); with a child at 100
                        // lasting 50, offset 149 is blocked but 150 is free.
                        offset = CurrentTime + item.StartTime;
                        if (track.Children.Count(vItem => (vItem as VisualItemViewModel).StartTime <= offset && (vItem as VisualItemViewModel).Duration + (vItem as VisualItemViewModel).StartTime > offset) > 0)
                        {
                            return false;
                        }
                    }
                }               
            }
            return true;
        }

        /// <summary>
        /// Returns true as soon as any selected source or effect item accepts the copied keyframes.
        /// A later item that refuses cannot undo an earlier yes, and an empty selection gives
        /// false.
        /// </summary>
        internal bool CanKeyFramesPaste(VisualItemViewModel item, TrackOperateMode mode)
        {
            bool canPaste = false;

            foreach (var selectedItem in  SelectItems.ToList())
            {
                if (selectedItem is SourceItemViewModel)
                {
                    canPaste = (selectedItem as SourceItemViewModel).CanPasteKeyFrames(_copyKeyframes);
                }
                else if(selectedItem is EffectItemViewModel)
                {
                    canPaste = (selectedItem as EffectItemViewModel).CanPasteKeyFrames(_copyKeyframes);
                }

                if (canPaste)
                {
                    return canPaste;
                }
            }

            return canPaste;
        }        

        public bool IsCanRemoveEmptyTrack
        {
            get
            {
                return _model.HasEmptyTracks;
            }
        }

        /// <summary>
        /// Zoom is two to the power of ZoomBarValue, so zooming in stops once the bar reaches 0,
        /// where Zoom is 1.
        /// </summary>
        public bool IsCanZoomIn
        {
            get
            {
                return this.ZoomBarValue < 0;
            }
        }

        /// <summary>
        /// Zooming out stops at MinZoom, the lower bound that OnMinZoomValueChanged also enforces
        /// on ZoomBarValue.
        /// </summary>
        public bool IsCanZoomOut
        {
            get
            {
                return this.ZoomBarValue > this.MinZoom;
            }
        }

        /// <summary>
        /// Trim is enabled for a single item, or for exactly two items when the first is a source
        /// with a linked item. Three or more items, or two without a link on the first, disable it.
        /// </summary>
        public bool IsTrimEnable
        {
            get
            {
                if (SelectItems.Count > 2 || SelectItems.Count < 1)
                    return false;
                var item = SelectItems[0];
                Boolean HaveLinkedItem = false;
                var source = item as SourceItemViewModel;
                if (source != null && source.LinkedItem != null)
                {
                    HaveLinkedItem = true;
                }
                if ((HaveLinkedItem && SelectItems.Count == 2) || (!HaveLinkedItem && SelectItems.Count == 1))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsMotionTrackerEnable
        {
            get
            {
                return true;
            }
        }

        public bool IsPhotoSnapEnable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Uses the same one-item or item-plus-linked-item count rule as trim. It is then enabled
        /// when either the first item, or the second in a pair, is an image or video source that
        /// already has a pillar-box effect.
        /// </summary>
        public bool IsUndoRidBlackBarsEnable
        {
            get
            {
                if (SelectItems.Count > 2 || SelectItems.Count < 1)
                    return false;
                var item = SelectItems[0];
                Boolean HaveLinkedItem = false;
                var source = item as SourceItemViewModel;

                if (source != null && source.LinkedItem != null)
                {
                    HaveLinkedItem = true;
                }

                if ((HaveLinkedItem && SelectItems.Count == 2) || (!HaveLinkedItem && SelectItems.Count == 1))
                {
                    if (((source is ImageItemViewModel) || (source is VideoItemViewModel)) && source.IsExistPillarBoxEffect
                        || (SelectItems.Count == 2) && ((SelectItems[1] is ImageItemViewModel) || (SelectItems[1] is VideoItemViewModel))
                        && (SelectItems[1] as SourceItemViewModel).IsExistPillarBoxEffect)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns a pixel aspect ratio as a Width:Height Size for a frame size and an AspectRatio
        /// setting. Six fixed frame sizes use the listed table values and return at once, falling
        /// back to 1:1 when the setting is not 16x9 or 4x3. Every other size goes through the
        /// general formula below.
        /// </summary>
        public static System.Windows.Size GetPixelAspectRatio(int sourceWidth, int sourceHeight, AspectRatio videoAspectRatio)
        {
            System.Windows.Size resSize = new System.Windows.Size(1, 1);
            System.Windows.Size srcSize = new System.Windows.Size(sourceWidth, sourceHeight);
            AspectRatio srcResolution = videoAspectRatio;
            int sarw = 0;
            int sarh = 0;
            if ((srcSize.Width == 720 && srcSize.Height == 576) || (srcSize.Width == 704 && srcSize.Height == 576) || (srcSize.Width == 352 && srcSize.Height == 288))
            {
                if (srcResolution == AspectRatio.AspectRatio_16x9)
                {
                    resSize.Width = 16;
                    resSize.Height = 11;
                }
                else if (srcResolution == AspectRatio.AspectRatio_4x3)
                {
                    resSize.Width = 12;
                    resSize.Height = 11;
                }
                return resSize;
            }
            if ((srcSize.Width == 720 && srcSize.Height == 480) || (srcSize.Width == 704 && srcSize.Height == 480) || (srcSize.Width == 352 && srcSize.Height == 240))
            {
                if (srcResolution == AspectRatio.AspectRatio_16x9)
                {
                    resSize.Width = 40;
                    resSize.Height = 33;
                }
                else if(srcResolution == AspectRatio.AspectRatio_4x3)
                {
                    resSize.Width = 10;
                    resSize.Height = 11;
                }
                return resSize;
            }
            // Settings not handled by this switch leave both factors at zero, so the result below
            // becomes 0:0 and the divisor step must cope with zero.
            switch (srcResolution)
            {
                case AspectRatio.AspectRatio_16x9:
                    sarw = 16;
                    sarh = 9;
                    break;
                case AspectRatio.AspectRatio_9x16:
                    sarw = 9;
                    sarh = 16;
                    break;
                case AspectRatio.AspectRatio_4x3:
                    sarw = 4;
                    sarh = 3;
                    break;
                case AspectRatio.AspectRatio_221x100:
                    sarw = 221;
                    sarh = 100;
                    break;
                case AspectRatio.AspectRatio_2x1:
                    sarw = 2;
                    sarh = 1;
                    break;
                case AspectRatio.AspectRatio_SourceRatio:
                    sarw = (int)srcSize.Width;
                    sarh = (int)srcSize.Height;
                    break;

            }

            // The pixel ratio is display ratio times height over width. For 1440x1080 at 16x9,
            // Width = 16 * 1080 = 17280 and Height = 9 * 1440 = 12960, which is the same ratio as
            // 4:3; for 1920x1080 at 16x9 both are 17280, giving square pixels.
            resSize.Width = sarw * srcSize.Height;
            resSize.Height = sarh * srcSize.Width;
            int temp = PreTrimConstant.CalMaxDivisor((int)resSize.Width, (int)resSize.Height);
            // Reduction by CalMaxDivisor is skipped when it returns 0, so a zero pair is never
            // divided.
            if (temp != 0)
            {
                resSize.Width = resSize.Width / temp;
                resSize.Height = resSize.Height / temp;
            }

            return resSize;
        }

        /// <summary>
        /// Offers black-bar removal for an image or video, or such an item plus its linked item,
        /// whose shown aspect ratio is narrower than the project's. It is disabled when a
        /// pillar-box effect is already present, since undoing it is then the available action.
        /// </summary>
        public bool IsRidBlackBarsEnable
        {
            get
            {
                if (SelectItems.Count > 2 || SelectItems.Count < 1)
                    return false;
                var item = SelectItems[0];
                Boolean HaveLinkedItem = false;
                var source = item as SourceItemViewModel;
                if (((source is ImageItemViewModel) || (source is VideoItemViewModel)) && source.IsExistPillarBoxEffect
                    || (SelectItems.Count == 2) && ((SelectItems[1] is ImageItemViewModel) || (SelectItems[1] is VideoItemViewModel))
                    && (SelectItems[1] as SourceItemViewModel).IsExistPillarBoxEffect)
                {
                    return false;
                }

                if (source != null && source.LinkedItem != null)
                {
                    HaveLinkedItem = true;
                }
                // sourceRatio starts at -1, so a selection with no usable video or image falls
                // through to the sourceRatio <= 0 test and returns false.
                bool isRotated = false;
                double sourceRatio = -1;
                if (SelectItems[0] is VideoItemViewModel)
                {
                    // For video, the frame ratio is corrected by the pixel aspect ratio. Example:
                    // 720x576 at 16x9 gives the table value 16:11, so 720 * 16 / (576 * 11) is
                    // about 1.82.
                    System.Windows.Size sar = TimelineViewModel.GetPixelAspectRatio(((VideoItemViewModel)SelectItems[0]).Width, ((VideoItemViewModel)SelectItems[0]).Height, ((VideoItemViewModel)SelectItems[0]).AspectRatio);
                    sourceRatio = ((VideoItemViewModel)SelectItems[0]).Width * sar.Width / (((VideoItemViewModel)SelectItems[0]).Height * sar.Height);
                    if (((VideoItemViewModel)SelectItems[0]).DataModel is VideoItem)
                    {
                        isRotated = (((VideoItemViewModel)SelectItems[0]).DataModel as VideoItem).Rotation == 90 || (((VideoItemViewModel)SelectItems[0]).DataModel as VideoItem).Rotation == 270;
                    }
                }
                else if (SelectItems[0] is ImageItemViewModel)
                {
                    // Images marked as graphics objects are never offered black-bar removal.
                    if ((SelectItems[0] as ImageItemViewModel).IsGraphicsObject)
                    {
                        return false;
                    }
                    sourceRatio = (double)((ImageItemViewModel)SelectItems[0]).Width / (double)((ImageItemViewModel)SelectItems[0]).Height;
                    if (((ImageItemViewModel)SelectItems[0]).DataModel is ImageItem)
                    {
                        isRotated = (((ImageItemViewModel)SelectItems[0]).DataModel as ImageItem).Orientation == 90 || (((ImageItemViewModel)SelectItems[0]).DataModel as ImageItem).Orientation == 270;
                    }
                }
                else if (SelectItems.Count == 2 && SelectItems[1] is VideoItemViewModel)
                {
                    System.Windows.Size sar = TimelineViewModel.GetPixelAspectRatio(((VideoItemViewModel)SelectItems[1]).Width, ((VideoItemViewModel)SelectItems[1]).Height, ((VideoItemViewModel)SelectItems[1]).AspectRatio);
                    sourceRatio = ((VideoItemViewModel)SelectItems[1]).Width * sar.Width / (((VideoItemViewModel)SelectItems[1]).Height * sar.Height);
                    if (((VideoItemViewModel)SelectItems[1]).DataModel is VideoItem)
                    {
                        isRotated = (((VideoItemViewModel)SelectItems[1]).DataModel as VideoItem).Rotation == 90 || (((VideoItemViewModel)SelectItems[1]).DataModel as VideoItem).Rotation == 270;
                    }
                }
                else if (SelectItems.Count == 2 && SelectItems[1] is ImageItemViewModel)
                {
                    if ((SelectItems[1] as ImageItemViewModel).IsGraphicsObject)
                    {
                        return false;
                    }
                    sourceRatio = (double)((ImageItemViewModel)SelectItems[1]).Width / (double)((ImageItemViewModel)SelectItems[1]).Height;
                    if (((ImageItemViewModel)SelectItems[1]).DataModel is ImageItem)
                    {
                        isRotated = (((ImageItemViewModel)SelectItems[1]).DataModel as ImageItem).Orientation == 90 || (((ImageItemViewModel)SelectItems[1]).DataModel as ImageItem).Orientation == 270;
                    }
                }
                // A quarter-turn rotation swaps width and height, so the ratio is inverted; a 16:9
                // clip rotated by 90 gives 0.5625, which is narrower than a 16:9 project and so
                // qualifies.
                if (isRotated)
                {
                    sourceRatio = 1 / sourceRatio;
                }
                // Equal ratios are rejected as well, because a source exactly as wide as the
                // project leaves no bars to remove.
                if (sourceRatio <= 0 || sourceRatio >= EditingViewSolution.Current.Setting.AspectRatio.DoubleValue)
                    return false;

                if ((HaveLinkedItem && SelectItems.Count == 2) || (!HaveLinkedItem && SelectItems.Count == 1))
                {
                    return true;
                }
                return false;
            }
        }

        public long Duration
        {
            get { return _model.Duration; }
        }

        public long DurationWithInvisilbleItems
        {
            get { return _model.DurationWithInvisilbleItems; }
        }

        public TrackHeight TrackHeight { get; set; }

        public ObservableCollection<ChapterMarkerViewModel> ChapterMarkers
        {
            get { return _chapterMarkers; }            
        }

        public double FrameRate
        {
            get { return EditingViewSolution.Current.Setting.FrameRate.DoubleValue; }
        }

        public double AspectRatioValue
        {
            get { return EditingViewSolution.Current.Setting.AspectRatio.DoubleValue; }
        }

        /// <summary>
        /// Any output width of 3840 or more counts as 4K, whatever the height.
        /// </summary>
        public bool Is4KResolution
        {
            get
            {
                if (EditingViewSolution.Current.Setting.Resolution.Width < 3840)
                {
                    return false;
                }
                return true;
            }
        }

        public bool IsWorkSpaceEnabled
        {
            get
            {
                return _model.IsWorkspaceEnabled;
            }
            set
            {
                _model.IsWorkspaceEnabled = value;
            }
        }

        /// <summary>
        /// A notification is raised only on a real change, so setting the same value again does not
        /// re-trigger bindings.
        /// </summary>
        public bool IsMagnetSelected
        {
            get { 
                return _isMagnetSelected; 
            }
            set
            {
                if (_isMagnetSelected != value)
                {
                    _isMagnetSelected = value;
                    OnPropertyChanged("IsMagnetSelected");
                }
            }
        }

        /// <summary>
        /// Reads the tool group's current tool and gives 0 when no tool group exists.
        /// </summary>
        public ToolButtonValue SelectedTool
        {
            get
            {
                if (_toolGroup != null)
                    return _toolGroup.SelectedTool;
                return 0;

            }
            set
            {
                OnPropertyChanged("SelectedTool");
            }
        }

        public long MarkIn
        {
            get
            {
                return _model.MarkIn;
            }
            set
            {
                _model.MarkIn = value;
            }
        }

        public long MarkOut
        {
            get
            {
                return _model.MarkOut;
            }
            set
            {
                _model.MarkOut = value;
            }
        }

        public bool IsMarkUserDefined
        {
            get
            {
                return _model.IsMarkUserDefined;
            }
        }

        /// <summary>
        /// Works out which layer the single selection works on: the item itself, one of its
        /// effects, or a keyframe. Several selected items, or a grouped first item, always count as
        /// the item layer.
        /// </summary>
        internal SelectedLayer CurrentSeletedLayer
        {
            get
            {
                if (!IsOneSelected)
                {
                    return SelectedLayer.VisualItem;
                }
                else if (SelectItems[0].IsGrouped)
                {
                    return SelectedLayer.VisualItem;
                }
                foreach (var item in SelectItems)
                {
                    if (item.IsSelectedContent)
                    {
                        // For audio, a rubber-banding effect in rubber-banding view with a
                        // selected keyframe means keyframe editing; any other audio content
                        // selection means the item itself.
                        if (item is AudioItemViewModel)
                        {
                            foreach (var rubberBand in (item as AudioItemViewModel).ReadOnlyBaseEffects)
                            {
                                if (rubberBand is RubberBandingViewModel && (rubberBand as RubberBandingViewModel).IsRubberBandingView && rubberBand.HasSelectedKeyFrame)
                                    return SelectedLayer.Keyframe;
                            }
                            
                            return SelectedLayer.VisualItem;
                        }
                        else if(item is EffectItemViewModel)
                        {
                            return (item as EffectItemViewModel).HasSelectedKeyFrame ? SelectedLayer.Keyframe : SelectedLayer.VisualItem;
                        }
                        else
                        {
                            return SelectedLayer.VisualItem;
                        }
                    }
                    else 
                    {
                        // An item without selected content is cast to SourceItemViewModel. If that
                        // item is not a source item, it is skipped.
                        var sourceItem = item as SourceItemViewModel;
                        if (sourceItem == null)
                            continue;
                        // The first aggregate effect with selected content decides the result:
                        // keyframe when it has a selected keyframe, otherwise the effect layer.
                        foreach (var efx in sourceItem.ReadOnlyAggregateEffects)
                        {
                            if (efx.IsSelectedContent)
                            {
                                return efx.HasSelectedKeyFrame ? SelectedLayer.Keyframe : SelectedLayer.Effect;
                            }
                        }                        
                    }     
                }
                return SelectedLayer.VisualItem;
            }
        }

        /// <summary>
        /// Created lazily on first read and reused after that.
        /// </summary>
        public MagnetHelper MagnetHelper
        {
            get
            {
                if (_magnetHelper == null)
                {
                    _magnetHelper = new MagnetHelper();
                }
                return _magnetHelper;
            }
        }

        /// <summary>
        /// Rect.Empty signals that no ScrollViewer is attached yet, so callers can tell it apart
        /// from a real zero-offset view.
        /// </summary>
        public Rect TimelineViewOffset
        {
            get
            {
                if (_timelineScrollViewer != null)
                {
                    return new Rect(_timelineScrollViewer.HorizontalOffset, _timelineScrollViewer.VerticalOffset, _timelineScrollViewer.ActualWidth, _timelineScrollViewer.ActualHeight);
                }
                return Rect.Empty;
            }            
        }

        /// <summary>
        /// Lazily yields the items of every track in Children order; each video track's own items
        /// come before those of its attached audio track. A child that is not a VisualItemViewModel
        /// comes out as null, so consumers need a null-safe cast as VerifyItemsAssetExistence has.
        /// </summary>
        public IEnumerable<VisualItemViewModel> AllTrackItems
        {
            get
            {
                foreach (var track in this.Children)
                {
                    VideoTrackViewModel videoTrackVM = track as VideoTrackViewModel;
                    if (videoTrackVM != null)
                    {
                        foreach (var item in videoTrackVM.Children)
                        {
                            yield return item as VisualItemViewModel;
                        }
                        foreach (var item in videoTrackVM.AudioTrack.Children)
                        {
                            yield return item as VisualItemViewModel;
                        }
                    }
                    else
                    {
                        TrackViewModel tVM = track as TrackViewModel;
                        if (tVM != null)
                        {
                            foreach (var item in tVM.Children)
                            {
                                yield return item as VisualItemViewModel;
                            }                            
                        }
                    }
                }
            }
        }

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        public double ZoomValue
        {
            get { return Zoom; }
        }

        public double ViewHorizontalOffset
        {
            get { return _viewHorizontalOffset; }
        }

        public double ViewViewportWidth
        {
            get { return _viewViewportWidth; }
        }

        /// <summary>
        /// The old source is detached first, so switching viewers never leaves two ScrollChanged
        /// subscriptions; the mirrored values are seeded right away instead of waiting for the
        /// first scroll.
        /// </summary>
        private void AttachViewportMirror(ScrollViewer scrollViewer)
        {
            DetachViewportMirror(_viewportMirrorSource);

            _viewportMirrorSource = scrollViewer;

            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged += ViewportMirror_ScrollChanged;
                UpdateViewportMirror(scrollViewer.HorizontalOffset, scrollViewer.ViewportWidth);
            }
        }

        private void DetachViewportMirror(ScrollViewer scrollViewer)
        {
            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged -= ViewportMirror_ScrollChanged;
            }

            // The stored source is cleared only when it is the viewer being detached, so detaching
            // some other viewer leaves the current mirror in place.
            if (_viewportMirrorSource == scrollViewer)
            {
                _viewportMirrorSource = null;
            }
        }

        private void ViewportMirror_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged is a routed event, so scrolls of nested scroll viewers bubble up here
            // as well; only events raised by the attached viewer itself are mirrored.
            if (e.OriginalSource != sender)
            {
                return;
            }

            UpdateViewportMirror(e.HorizontalOffset, e.ViewportWidth);
        }

        /// <summary>
        /// Each property is compared and notified separately, so a purely vertical scroll raises no
        /// notifications at all.
        /// </summary>
        private void UpdateViewportMirror(double horizontalOffset, double viewportWidth)
        {
            if (_viewHorizontalOffset != horizontalOffset)
            {
                _viewHorizontalOffset = horizontalOffset;
                OnPropertyChanged("ViewHorizontalOffset");
            }

            if (_viewViewportWidth != viewportWidth)
            {
                _viewViewportWidth = viewportWidth;
                OnPropertyChanged("ViewViewportWidth");
            }
        }

        /// <summary>
        /// Decides how to scroll after a zoom change, using state that OnCoerceZoom captured at the
        /// old zoom. During initial zoom the view keeps the middle. During slider zoom the
        /// isKeepTimeCursorMiddle flag chooses between the middle and viewTime. Otherwise the view
        /// keeps the middle only if the cursor was on screen before the change, and keeps viewTime
        /// if not.
        /// </summary>
        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineViewModel vm = d as TimelineViewModel;
            if (vm != null)
            {
                vm.OnPropertyChanged("ZoomValue");
                vm.SyncZoomRatio();
                if (vm.TimelineEventHelper != null)
                {
                    if (vm.isInitZoom)
                    {
                        vm.TimelineEventHelper.ScrollKeepHorizontalMiddle();
                    }
                    else if (vm.isSlidingZoom)
                    {
                        if (vm.isKeepTimeCursorMiddle)
                        {
                            vm.TimelineEventHelper.ScrollKeepHorizontalMiddle();
                        }
                        else
                        {
                            vm.TimelineEventHelper.ScrollKeepView(vm.viewTime);
                        }
                    }
                    else
                    {
                        if (vm.isTimeCursorVisible)
                        {
                            vm.TimelineEventHelper.ScrollKeepHorizontalMiddle();
                        }
                        else
                        {
                            vm.TimelineEventHelper.ScrollKeepView(vm.viewTime);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// WPF runs this coerce callback before the value changes, so vm.Zoom still holds the old
        /// zoom here. It records the time at the viewport's horizontal centre, offset plus half the
        /// width, and whether the cursor was visible, and returns the value unchanged. If no
        /// control or ScrollViewer is found, isTimeCursorVisible stays false.
        /// </summary>
        private static object OnCoerceZoom(DependencyObject d, object baseValue)
        {
            TimelineViewModel vm = d as TimelineViewModel;
            if (vm != null)
            {
                vm.isTimeCursorVisible = false;
                
                if (vm.timelineCtrl != null)
                {
                    ScrollViewer sv = vm.timelineCtrl.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;
                    if (sv != null)
                    {
                        double temp = TimeLineConstant.GetRoundUIWidthFromUIWidth(vm.Zoom, sv.HorizontalOffset + sv.ViewportWidth / 2.0);
                        vm.viewTime = TimeLineConstant.ConvertUIWidthToTime(vm.Zoom, temp);
                        vm.isTimeCursorVisible = vm.DetectTimeCursorVisible();
                    }
                }
            }
            return baseValue;
        }

        public double ZoomBarValue
        {
            get { return (double)GetValue(ZoomBarValueProperty); }
            set { SetValue(ZoomBarValueProperty, value); }
        }

        /// <summary>
        /// Maps the slider's exponent to the zoom factor: -3 gives 0.125, -1 gives 0.5 and 0 gives
        /// 1. Setting Zoom then runs the coerce and change callbacks above.
        /// </summary>
        static void OnZoomBarValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineViewModel c = (TimelineViewModel)d;
            c.Zoom = Math.Pow(2, (double)e.NewValue);
        }

        protected virtual void OnZoomBarValueChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        public double MinZoom
        {
            get { return (double)GetValue(MinZoomProperty); }
            set { SetValue(MinZoomProperty, value); }
        }

        /// <summary>
        /// Raising MinZoom pulls ZoomBarValue up to it when the bar was below; a lower MinZoom
        /// leaves the bar where it is.
        /// </summary>
        static void OnMinZoomValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineViewModel vm = (TimelineViewModel)d;
            vm.ZoomBarValue = vm.ZoomBarValue < (double)e.NewValue ? (double)e.NewValue : vm.ZoomBarValue;
        }        

        /// <summary>
        /// Only this assembly can set the time cursor; outside callers can only read it.
        /// </summary>
        public long CurrentTime
        {
            get { return (long)GetValue(CurrentTimeProperty); }
            internal set { SetValue(CurrentTimeProperty, value); }
        }
    }
}
