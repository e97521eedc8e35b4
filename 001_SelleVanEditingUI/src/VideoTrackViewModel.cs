/*
 * Pairs a video track view model with an optional companion audio track view model, built from the
 * model's AudioTrack. The two are kept in step: height changes, disposal, drop insertion,
 * hit-testing, drag time, drop checks and drag adorners all consult or forward to the audio track
 * when it exists. Most of these paths also require the audio track's AllowAction. When items are
 * dropped, audio items made from them go into the audio track before the items are inserted here.
 * Header load and unload wire and unwire a resize thumb and a rename text block, found by name.
 */
using System.Collections.Generic;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SelleVan.EditingUI
{
    public class VideoTrackViewModel : TrackViewModel
    {
        private AudioTrackViewModel _audioTrack;
        
        public VideoTrackViewModel(VideoTrack track, TreeViewItemViewModel parent)
            :
            base(track, parent)
        {
            this._vModelTrackType = TrackViewModelType.VideoTrack;

            // build audio track if exists.
            if (track.AudioTrack != null)
            {
                // The audio view model is created only when the model has an audio track. The
                // as-cast can still leave the field null, so every use below checks for null.
                this._audioTrack = ViewModelCreater.CreateTrackViewModel(track.AudioTrack, this) as AudioTrackViewModel;
            }
            // The rename entry is placed at index 1, second in the header menu list.
            this.TrackHeaderMenuItems.Insert(1, new MenuItemSource(Strings.EditingUITrackMenuRename, new TrackViewModel.TrackRenameCommand(this), false));
        }

        /// <summary>
        /// Get associated audio track.
        /// </summary>
        /// <value>The audio track.</value>
        public AudioTrackViewModel AudioTrack
        { get { return this._audioTrack; } }

        /// <summary>
        /// Gets a value indicating whether Move, Resize thumb is visible.
        /// </summary>
        public override bool IsResizeThumbVisible
        {
            // Without an audio track only this track's visibility counts.
            get
            { return this.IsVisible && (this.AudioTrack == null || this.AudioTrack.IsVisible); }
        }

        public override TrackHeight Height
        {
            get
            { return base.Height; }
            set
            {
                // Any height other than AudioWave is copied to the audio track. For example,
                // setting Large also makes the audio track Large. Setting AudioWave leaves the
                // audio track unchanged.
                if (value != TrackHeight.AudioWave && this.AudioTrack != null)
                {
                    if (this.AudioTrack.Height != value)
                        this.AudioTrack.Height = value;
                }

                base.Height = value;
            }
        }

        /// <summary>
        /// Get track item related with this track. Audio for video track.
        /// </summary>
        /// <value>The audio track.</value>
        public override TrackViewModel RelativeTrack
        { get { return this.AudioTrack; } }

        protected override void Dispose(bool disposing)
        {
            // This track built the audio view model, so it disposes it, but only on explicit
            // disposal.
            if (disposing)
            {
                if (this.AudioTrack != null)
                    this.AudioTrack.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnHeaderTrackloaded(object sender)
        {
            base.OnHeaderTrackloaded(sender);
            var trackAudioHeader = sender as FrameworkElement;
            if (trackAudioHeader != null)
            {
                // The names ResizeThumb and TrackName must match elements in the header. A missing
                // element passes null to the event helper.
                var thumbResize = FrameworkElementExtension.FindChildFromName("ResizeThumb", trackAudioHeader) as Thumb;
                var trackName = FrameworkElementExtension.FindChildFromName("TrackName", trackAudioHeader) as TextBlock;
                this._eventHelper.InitResizeThumb(thumbResize);
                this._eventHelper.InitTrackRename(trackName);
            }
        }

        protected override void OnHeaderTrackUnloaded(object sender)
        {
            base.OnHeaderTrackUnloaded(sender);
            var trackAudioHeader = sender as FrameworkElement;
            if (trackAudioHeader != null)
            {
                // Mirrors the load handler, so the same named elements are unwired.
                var thumbResize = FrameworkElementExtension.FindChildFromName("ResizeThumb", trackAudioHeader) as Thumb;
                var trackName = FrameworkElementExtension.FindChildFromName("TrackName", trackAudioHeader) as TextBlock;
                this._eventHelper.UnInitResizeThumb(thumbResize);
                this._eventHelper.UnInitTrackRename(trackName);
            }
        }

        internal bool IsAffectAudioTrack(List<DraggingItem> items)
        {
            // Returns false when there is no audio track, when it refuses actions, or when the
            // list is empty. Otherwise it is true as soon as one item has inner audio.
            if (this.AudioTrack == null || !this.AudioTrack.AllowAction)
                return false;
            foreach (DraggingItem item in items)
            {
                if (item.HasInnerAudio)
                    return true;
            }
            return false;
        }

        public override void InsertItems(List<VisualItem> items, double offset, TrackOperateMode mode, DragStatus status)
        {
            // Audio items are made and inserted only on Drop, and before the video items. Other
            // statuses go straight to the base.
            if (status == DragStatus.Drop)
            {
                if (this.AudioTrack != null && this.AudioTrack.AllowAction)
                {
                    List<VisualItem> audioItems = CreateAudioItems(items);
                    if (audioItems != null && audioItems.Count > 0)
                        this.AudioTrack.InsertItems(audioItems, offset, mode, status);
                }
            }
            base.InsertItems(items, offset, mode, status);
        }

        public override TrackViewModel GetMouseOverTrack(double verticalOffset)
        {
            TrackViewModel track = base.GetMouseOverTrack(verticalOffset);
            if (track == null && this.AudioTrack != null && this.AudioTrack.AllowAction)
            {
                // If the base finds no track, the span from this track's top down to the audio
                // track's bottom counts as this track. When this track is hidden or locked, the
                // span starts at the audio top instead. For example, top 100 and audio bottom 180
                // with offset 150 return this track.
                double topOffset = this.IsVisible && !this.IsLocked ? this.TopOffset : this.AudioTrack.TopOffset;
                if (verticalOffset >= topOffset && verticalOffset <= this.AudioTrack.BottomOffset)
                    track = this;
            }
            return track;
        }

        public override double GetDraggingTime(DragEventArgs e)
        {
            // When the video track is hidden but its audio track is visible, the drag time comes
            // from the audio track.
            if (!this.IsVisible && this.AudioTrack != null && this.AudioTrack.IsVisible)
                return this.AudioTrack.GetDraggingTime(e);
            return base.GetDraggingTime(e);
        }

        internal override bool QueryCanDrop(double offset, TrackOperateMode mode, DragStatus status, TrackViewModel fromTrack, bool hasAdditionalAudio, DraggingItem dropItem = null)
        {
            bool canDrop = base.QueryCanDrop(offset, mode, status, fromTrack, hasAdditionalAudio, dropItem);

            if (status == DragStatus.Drop)
            {
                bool canAudioDrop = true;

                // In Allfollow mode, a successful base check decides the result at once.
                if ((mode == TrackOperateMode.Allfollow) && canDrop)
                {
                    return true;
                }

                // Without additional audio, or without an audio track that allows action, the base
                // result stands.
                if (hasAdditionalAudio && this.AudioTrack != null && this.AudioTrack.AllowAction)
                    canAudioDrop = this.AudioTrack.QueryCanDrop(offset, mode, status, fromTrack, hasAdditionalAudio, dropItem);
                else
                    return canDrop;

                //if drop at overlap on track, need check beat indicators
                double time = TimeLineConstant.ConvertUIWidthToTime(this.Timeline.Zoom, offset);
                // True when any audio item with beats lies from the drop time onward. The time
                // comes from converting the offset at the timeline zoom.
                bool canAudioBeatDrop = AudioBeatRuleHelper.GetAudioItemsWithBeats(this.Timeline.DataModel, this.DataModel, (long)time, long.MaxValue).Count > 0;
                // A visible track needs the base check and then either the audio drop or beats. A
                // hidden track uses the audio result alone.
                if (this.IsVisible)
                    canDrop &= (canAudioDrop || canAudioBeatDrop);
                else
                    canDrop = canAudioDrop;
            }
            return canDrop;
        }

        public override TrackViewModel GetAffectedTrack(int offset)
        {
            TrackViewModel vm = base.GetAffectedTrack(offset);
            // A subtitle track is returned only if it allows action. Any other non-video track, or
            // a video track that refuses action, gives null.
            if (vm is SubtitleTrackViewModel)
            {
                if (!vm.AllowAction)
                    return null;
                return vm;
            }

            if (!(vm is VideoTrackViewModel) || !(vm as VideoTrackViewModel).AllowAction)
                vm = null;
            return vm;
        }

        public override bool IsSupportDragItem(AssetType type, DragStatus status)
        {
            bool support = base.IsSupportDragItem(type, status) && this.AllowAction;
            bool supportAudioTrack = false;
            // The audio track is asked only when this track cannot take the type. The AND with
            // SupportedItemAssetTypes treats the types as flags.
            if (!support && this.AudioTrack != null && this.AudioTrack.AllowAction)
                supportAudioTrack = (this.AudioTrack.SupportedItemAssetTypes & type) > 0;
            return support || supportAudioTrack;
        }

        internal override void UpdateDraggingAdrner(List<DraggingItem> items, double offset)
        {
            base.UpdateDraggingAdrner(items, offset);
            if (this.AudioTrack != null && this.AudioTrack.AllowAction)
            {
                List<DraggingItem> draggingAudios = new List<DraggingItem>();
                // With no view, or no ScrollViewer of that name among the view's ancestors, there
                // is no cutoff.
                var scrollViewer = this.View != null ? this.View.FindParentByName("Timeline_ContentTrackScrollViewer") as ScrollViewer : null;  
                foreach (DraggingItem item in items)
                {
                    if (item.HasInnerAudio)
                    {
                        DraggingItem audio = new DraggingItem();
                        audio.StartOffset = item.StartOffset;
                        audio.Duration = item.Duration;
                        audio.Text = item.Text;
                        draggingAudios.Add(audio);
                        // Stops once an audio item starts past the visible right edge. That item
                        // is still included. For example, ActualWidth 800 and HorizontalOffset 200
                        // stop after the first item starting beyond 1000.
                        if (scrollViewer != null && audio.StartOffset > scrollViewer.ActualWidth + scrollViewer.HorizontalOffset)
                            break;
                    }
                }
                this.AudioTrack.UpdateDraggingAdorner(draggingAudios, offset);
            }
        }
    }
}
