/*
 * View-model for an audio track, which can stand alone or sit under a VideoTrackViewModel parent
 * as that track's audio. The constructor tags the track type and adds a rename entry to the header
 * menu. The header loaded and unloaded handlers find the track-name TextBlock in the template and
 * hook or unhook rename handling through _eventHelper. Drag targeting and dropping are narrowed to
 * audio: GetAffectedTrack redirects moves onto an audio track, and InsertItems, on drop, turns
 * video items that carry an audio stream into new AudioItems before the base insertion.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using SelleVan.Editing;
using SelleVan.NVResources;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public class AudioTrackViewModel : TrackViewModel
    {
        public AudioTrackViewModel(AudioTrack track, TreeViewItemViewModel parent)
            : base(track,parent)
        {
            _vModelTrackType = TrackViewModelType.AudioTrack;

            // Position 1 puts Rename just after the first entry already in the list.
            TrackHeaderMenuItems.Insert(1, new MenuItemSource(Strings.EditingUITrackMenuRename,
                                                                  new TrackRenameCommand(this), false));
           
        }
        /// <summary>
        /// Volume is read and written as the first property of the AudioLevel effect, cast to
        /// FXPropertyDouble. MinVolume and MaxVolume give a bound control its 0 to 2 range.
        /// </summary>
        public double VolumeValue
        {
            get { return ((_model as AudioTrack).AudioLevel.EffectProperty.Properties[0] as FXPropertyDouble).Value; }
            set { ((_model as AudioTrack).AudioLevel.EffectProperty.Properties[0] as FXPropertyDouble).Value = value; }
        }
        public double MinVolume
        {
            get { return 0d; }
        }
        public double MaxVolume
        {
            get { return 2d; }
        }
        /// <summary>
        /// Setting ZIndex also sets the parent's, so an audio track nested in a video track is
        /// layered together with it.
        /// </summary>
        public override int ZIndex
        {
            get
            {
                return base.ZIndex;
            }
            set
            {
                Parent.ZIndex = value;
                base.ZIndex = value;               
            }
        }



        public override bool IsResizeThumbVisible
        {
            get
            {
                return this.IsVisible;
            }
        }
        public override TrackViewModel RelativeTrack
        {
            get
            {
                if (Parent is VideoTrackViewModel)
                {
                    return Parent as VideoTrackViewModel;
                }

                return null;
            }
        }

        /// <summary>
        /// When this audio track is hidden, resizing acts on the parent video track instead. If the
        /// parent is not a VideoTrackViewModel, the result is null.
        /// </summary>
        public override TrackViewModel ResizeAffectedTrack
        {
            get
            {
                if (this.IsVisible)
                {
                    return this;
                }

                return Parent as VideoTrackViewModel;
            }
        }
        /// <summary>
        /// Each get builds a new DelegateCommand wrapping the handler.
        /// </summary>
        public ICommand ResizeThumbLoaded
        {
            get
            {
                return new DelegateCommand<object>(OnResizeThumbLoaded);
            }
        }
        public ICommand ResizeThumbUnLoaded
        {
            get
            {
                return new DelegateCommand<object>(OnResizeThumbUnLoaded);
            }
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        protected override void OnHeaderTrackloaded(object sender)
        {
            base.OnHeaderTrackloaded(sender);

            FrameworkElement elem = sender as FrameworkElement;
            if (elem != null)
            {
                // The search goes up to HeaderVideoMainGrid. If that grid holds an
                // AudioInVideoTrack element, TrackName is taken from inside it, otherwise from the
                // main grid, so a nested audio header gets its own name block.
                Grid MainGrid = FrameworkElementExtension.FindParentFromName("HeaderVideoMainGrid", elem) as Grid;

                TextBlock trackname = null;
                FrameworkElement AudioInGrid = FrameworkElementExtension.FindChildFromName("AudioInVideoTrack", MainGrid);
                if(AudioInGrid != null)
                {
                    trackname = FrameworkElementExtension.FindChildFromName("TrackName", AudioInGrid) as TextBlock;
                }
                else
                {
                    trackname = FrameworkElementExtension.FindChildFromName("TrackName", MainGrid) as TextBlock;
                }

                if (trackname != null)
                {
                    _eventHelper.InitTrackRename(trackname);
                }
            }
        }
        protected override void OnHeaderTrackUnloaded(object sender)
        {
            // Uses the same lookup as OnHeaderTrackloaded, so UnInitTrackRename receives the same
            // TextBlock that was initialised.
            base.OnHeaderTrackUnloaded(sender);

            FrameworkElement elem = sender as FrameworkElement;
            if (elem != null)
            {
                Grid MainGrid = FrameworkElementExtension.FindParentFromName("HeaderVideoMainGrid", elem) as Grid;

                TextBlock trackname = null;
                FrameworkElement AudioInGrid = FrameworkElementExtension.FindChildFromName("AudioInVideoTrack", MainGrid);
                if (AudioInGrid != null)
                {
                    trackname = FrameworkElementExtension.FindChildFromName("TrackName", AudioInGrid) as TextBlock;
                }
                else
                {
                    trackname = FrameworkElementExtension.FindChildFromName("TrackName", MainGrid) as TextBlock;
                }

                if (trackname != null)
                {
                    _eventHelper.UnInitTrackRename(trackname);
                }
            }
        }

        /// <summary>
        /// Is the current track support the item drag operation
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public override bool IsSupportDragItem(Assets.Interface.AssetType type,DragStatus status)
        {
            bool result = base.IsSupportDragItem(type,status);
            // Only on DragEnter, when the base rejects the type and the track is nested in a video
            // track, acceptance falls back to the parent's SupportedItemAssetTypes flags. For
            // example, flags 0b0110 and a type of 0b0100 AND to a nonzero value, so the drag is
            // accepted.
            if (status == DragStatus.DragEnter && !result && Parent is VideoTrackViewModel)
            {
                result = ((int)(Parent as TrackViewModel).SupportedItemAssetTypes & (int)type) > 0;
            }
            return result;
        }

        public override TrackViewModel GetAffectedTrack(int offset)
        {
            // The base result is kept only if it is an audio track. A video track is swapped for
            // its nested AudioTrack when that exists and has AllowAction set. Anything else
            // becomes null, leaving the move with no target.
            TrackViewModel result = base.GetAffectedTrack(offset);

            //Only can move AudioItem to AudioTrack
            if (!(result is AudioTrackViewModel))
            {
                if (result is VideoTrackViewModel && 
                    (result as VideoTrackViewModel).AudioTrack != null && (result as VideoTrackViewModel).AudioTrack.AllowAction)
                {
                    result = (result as VideoTrackViewModel).AudioTrack;
                }
                else
                {
                    result = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Insert specified items into Audio track
        /// For video tracks ,audio track can import both audio item and video item
        /// </summary>
        /// <param name="items"></param>
        /// <param name="offset"></param>
        /// <param name="mode"></param>
        /// <param name="status"></param>
        public override void InsertItems(List<VisualItem> items, double offset, TrackOperateMode mode, DragStatus status )
        {
            // Only a drop converts items; every other status passes the list through unchanged.
            if( status == DragStatus.DragDrop)
            {
                List<VisualItem> itemsList = new List<VisualItem>();
                AudioItem audioItem = null;
                foreach (var item in items)
                {
                    if (item is AudioItem)
                    {
                        itemsList.Add(item);
                    }
                    else if(item is VideoItem)
                    {
                        // A video item contributes only if its asset has an audio stream. The new
                        // AudioItem copies the start time and both trim offsets and uses the
                        // project frame rate. Items of any other kind are left out, and when
                        // nothing is left the base insert is not called.
                        Assets.Interface.IMediaAsset asset = (item as VisualItem).AssetID.MediaAsset;
                        if (asset != null && asset.HasAudioStream)
                        {
                            audioItem = new AudioItem(asset.ID, (item as VisualItem).StartTime,
                                                    EditingViewSolution.Current.Setting.FrameRate.DoubleValue,
                                                    (item as VisualItem).LeftOffset, (item as VisualItem).RightOffset);

                            itemsList.Add(audioItem);
                        }
                    }
                }

                //If there is video or audio item ,perform the original operation.
                if (itemsList.Count > 0)
                {
                    base.InsertItems(itemsList, offset, mode, status);
                }
            }
            else
            {
                base.InsertItems(items, offset, mode, status);
            }
        }
    }
}
