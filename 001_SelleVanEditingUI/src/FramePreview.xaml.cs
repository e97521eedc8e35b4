/*
 * Shows frame previews of timeline items when an item-action event is published. On Loaded the
 * control subscribes to ItemActionEvent, and on Unloaded it unsubscribes and closes the shared
 * FramePlayer. The handler queues its work onto the control's dispatcher. Open actions resolve the
 * item to a composite timeline or a media asset and convert frame numbers to durations with the
 * current frame rate. They then open a single preview, or a left and/or right pane, each with its
 * own player. Close actions hide every container and restore the panes' default images.
 */
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using NEE;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// FramePreview.xaml 的交互逻辑
    /// </summary>
    public partial class FramePreview : UserControl
    {
        public FramePreview()
        {
            InitializeComponent();

            // Only the handlers are attached here. The item-action subscription itself lasts from
            // Loaded to Unloaded and is renewed if the control is loaded again.
            Loaded                                                        += this.FramePreview_Loaded;
            Unloaded                                                      += this.FramePreview_Unloaded;
        }//End Constructor

        private void FramePreview_Loaded(object sender,RoutedEventArgs e)
        {
            EditingSolution.GetEvent<ItemActionEvent>().Subscribe(this.HandleItemActionEvent);
        }

        private void FramePreview_Unloaded(object sender,RoutedEventArgs e)
        {
            EditingSolution.GetEvent<ItemActionEvent>().Unsubscribe(this.HandleItemActionEvent);
            // Closing FramePlayer here ends the single and twin preview playback when the control
            // leaves the visual tree.
            this.FramePlayer.Close();
        }

        /// <summary>
        /// This is read from the current editing settings on every access, so frame-to-time
        /// conversions follow a changed frame rate without caching.
        /// </summary>
        private double FrameRate
        {
            get { return EditingViewSolution.Current.Setting.FrameRate.DoubleValue; }
        }

        private void OpenTwinPreview(string fullname,
                                     string name,
                                     long startFrame,
                                     long stopFrame,
                                     double speedRatio,
                                     bool isInterlacedVideo)
        {
            this.LeftPreviewCaption.Text           = name;
            this.RightPreviewCaption.Text          = name;

            this.LeftPreviewContainer.Visibility   = Visibility.Visible;
            this.RightPreviewContainer.Visibility  = Visibility.Visible;
            this.FramePreviewContainer.Visibility  = Visibility.Visible;


            // Both bounds go to GrabberTwin on the shared FramePlayer. CloseFramePreview later
            // puts FramePlayer's LeftImage and RightImage back into the side panes.
            long startPos                          = RefTime.FrameCountToDuration(startFrame,this.FrameRate);
            long stopPos                           = RefTime.FrameCountToDuration(stopFrame,this.FrameRate);

            this.FramePlayer.OpenSource(PlayBackSource.CreateVideoSource(fullname,speedRatio,-1,-1,isInterlacedVideo));
            this.FramePlayer.GrabberTwin(startPos,stopPos);
        }

        private void OpenSinglePreview(string fullname,string name,long startFrame,double speedRatio,bool isInterlacedVideo)
        {
            this.SingleFrameContainer.Visibility  = Visibility.Visible;
            this.FramePreviewContainer.Visibility = Visibility.Visible;


            // The single preview opens the media file at the converted start position on the
            // shared FramePlayer.
            long startPos                         = RefTime.FrameCountToDuration(startFrame,this.FrameRate);
            this.FramePlayer.OpenSource(PlayBackSource.CreateVideoSource(fullname,speedRatio,startPos,-1,isInterlacedVideo));
        }

        private void OpenSinglePreview(NeTimeline timeline,string timelineId,bool isRebuild, long startPos = 0)
        {
            this.SingleFrameContainer.Visibility = Visibility.Visible;
            this.FramePreviewContainer.Visibility = Visibility.Visible;

            // Despite its name, startPos is a frame count here and is converted to a time. The
            // default of 0 starts at the beginning of the timeline.
            long startTime = RefTime.FrameCountToDuration(startPos, this.FrameRate);
            this.FramePlayer.OpenSource(PlayBackSource.CreateTimeline(timeline, timelineId, isRebuild, startTime));
        }

        private void OpenLeftPreview(string fullname,string name,long startFrame,double speedRatio,bool isInterlacedVideo)
        {
            IPlaybackControl player                = null;
            // The pane gets its own GrabberPlayer the first time it is opened, or after
            // CloseFramePreview has put an image back. Later opens reuse that player, so the left
            // and right panes seek independently of each other and of FramePlayer.
            if(!(this.LeftFramePreview.Content is IPlaybackControl))
            {
                player                             = new GrabberPlayer();
                this.LeftFramePreview.Content      = player;
            } else 
            {
                player = this.LeftFramePreview.Content as IPlaybackControl;
            }

            this.LeftPreviewCaption.Text           = name;
            this.LeftPreviewContainer.Visibility   = Visibility.Visible;
            this.FramePreviewContainer.Visibility  = Visibility.Visible;


            long startPos                          = RefTime.FrameCountToDuration(startFrame,this.FrameRate);
            player.OpenSource(PlayBackSource.CreateVideoSource(fullname,speedRatio,startPos,-1,isInterlacedVideo));
        }

        private void OpenRightPreview(string fullname,string name,long startFrame,double speedRatio,bool isInterlacedVideo)
        {
            IPlaybackControl player                = null;
            if(!(this.RightFramePreview.Content is IPlaybackControl))
            {
                player                             = new GrabberPlayer();
                this.RightFramePreview.Content     = player;
            } else 
            {
                player = this.RightFramePreview.Content as IPlaybackControl;
            }

            this.RightPreviewCaption.Text          = name;
            this.RightPreviewContainer.Visibility  = Visibility.Visible;
            this.FramePreviewContainer.Visibility  = Visibility.Visible;


            long startPos                          = RefTime.FrameCountToDuration(startFrame,this.FrameRate);
            player.OpenSource(PlayBackSource.CreateVideoSource(fullname,speedRatio,startPos,-1,isInterlacedVideo));
        }

        /// <summary>
        /// Each side pane that holds its own player is closed and given FramePlayer's image back.
        /// The next OpenLeftPreview or OpenRightPreview therefore builds a fresh GrabberPlayer.
        /// </summary>
        private void CloseFramePreview()
        {
            this.LeftPreviewContainer.Visibility   = Visibility.Collapsed;
            this.RightPreviewContainer.Visibility  = Visibility.Collapsed;
            this.SingleFrameContainer.Visibility   = Visibility.Collapsed;
            this.FramePreviewContainer.Visibility  = Visibility.Collapsed;

            this.FramePlayer.OpenSource(null);

            if(this.LeftFramePreview.Content is IPlaybackControl)
            {
                (this.LeftFramePreview.Content as IPlaybackControl).Close();
                this.LeftFramePreview.Content      = this.FramePlayer.LeftImage;
            }

            if(this.RightFramePreview.Content is IPlaybackControl)
            {
                (this.RightFramePreview.Content as IPlaybackControl).Close();
                this.RightFramePreview.Content     = this.FramePlayer.RightImage;
            }
        }

        private void HandleItemActionEvent(ItemActionEventArgs arg)
        {
            if(arg == null) return;
            // BeginInvoke runs the switch on this control's dispatcher thread whatever thread
            // raised the event. It returns before the handling runs, so arg is captured by the
            // closure.
            this.Dispatcher.BeginInvoke(new Action(() => {
                switch(arg.Action)
                {
                    case ItemAction.OpenTimelinePreview:
                    case ItemAction.OpenTimelinePreviewTwin:
                    case ItemAction.OpenPreview:
                    case ItemAction.OpenPreviewTwin:
                    case ItemAction.OpenLeftPreview:
                    case ItemAction.OpenRightPreview:
                    {
                        //      open preview
                        if(arg.Item == null || arg.Item.ItemType != ItemType.VisualAsset && arg.Item.ItemType != ItemType.CompositeItem) break;

                        // This is a direct cast. A null result breaks below, while a
                        // non-VisualItem value would throw InvalidCastException.
                        VisualItem visualItem                           = (VisualItem)arg.Item.GetVirtualItem;
                        if(visualItem == null)                          break;
                        // Composite items handle only the two timeline actions and then break.
                        // They never pause main playback or stop background rendering.
                        if(visualItem.ItemType == ItemType.CompositeItem)
                        {
                            if (arg.Action == ItemAction.OpenTimelinePreview)
                            {
                                NeTimelineClass timeline = new NeTimelineClass();
                                // A new timeline is built from the item's video group. If the
                                // group is null, nothing is opened.
                                NeTimelineGroup group = ((CompositeItem)visualItem).ToTimelineGroupContentCOM(SyncType.Video).TimelineGroup;
                                if (group != null)
                                {
                                    timeline.AddGroup(group);

                                    this.OpenSinglePreview(timeline, string.Empty, true, arg.StartPos);
                                }
                            }
                            else if (arg.Action == ItemAction.OpenTimelinePreviewTwin)
                            {
                                // The twin action on a composite opens no source. It only seeks
                                // the shared FramePlayer to StartPos converted to a duration.
                                long startPos = RefTime.FrameCountToDuration(arg.StartPos, this.FrameRate);
                                this.FramePlayer.Seek(startPos, true);
                            }

                            break; 
                        }

                        IMediaAsset mediaAsset                          = visualItem.AssetID.MediaAsset;
                        if(mediaAsset == null)                          break;

                        // The zoom ratio becomes an inverse speed. For example, a ZoomRatio of 2.0
                        // gives 0.5. A ratio close to 0 keeps 1.0, which avoids dividing by zero.
                        double speedRatio                               = 1.0;
                        IStretchableItem stretchable                    = visualItem as IStretchableItem;
                        if(stretchable != null && !stretchable.ZoomRatio.AreClose(0.0))
                        {
                            speedRatio                                  = 1.0 / stretchable.ZoomRatio;
                        }

                        // Main playback is paused and background rendering is stopped before any
                        // media-asset preview opens.
                        EditingViewSolution.PreivewView.MainPlayback.Pause();
                        EditingViewSolution.PreivewView.BGRendering.StopBR();
                        // Both panes open on the same file, the left at StartPos and the right at
                        // StopPos. For example, StartPos 100 and StopPos 250 show frames 100 and
                        // 250.
                        if(arg.Action == ItemAction.OpenPreview || arg.Action == ItemAction.OpenPreviewTwin)
                        {
                            this.OpenLeftPreview(mediaAsset.FullName,mediaAsset.Name,arg.StartPos,speedRatio,mediaAsset.FrameStruct.IsInterlaced);
                            this.OpenRightPreview(mediaAsset.FullName,mediaAsset.Name,arg.StopPos,speedRatio,mediaAsset.FrameStruct.IsInterlaced);
                        }

                        if(arg.Action == ItemAction.OpenLeftPreview)
                        {
                            this.OpenLeftPreview(mediaAsset.FullName,mediaAsset.Name,arg.StartPos,speedRatio,mediaAsset.FrameStruct.IsInterlaced);
                        }

                        if(arg.Action == ItemAction.OpenRightPreview)
                        {
                            // A right-only open uses StartPos, not StopPos.
                            this.OpenRightPreview(mediaAsset.FullName,mediaAsset.Name,arg.StartPos,speedRatio,mediaAsset.FrameStruct.IsInterlaced);
                        }

                        // For media assets, both timeline actions open the same single preview at
                        // StartPos. The Twin variant differs only for composite items.
                        if(arg.Action == ItemAction.OpenTimelinePreview || arg.Action == ItemAction.OpenTimelinePreviewTwin)
                        {
                            this.OpenSinglePreview(mediaAsset.FullName, mediaAsset.Name, arg.StartPos, speedRatio, mediaAsset.FrameStruct.IsInterlaced);
                        }
                    } 
                        break;
                    case ItemAction.ClosePreview:
                    case ItemAction.CloseTimelinePreview:
                    case ItemAction.CloseLeftPreview:
                    case ItemAction.CloseRightPreview:
                    {
                        // Every close action takes this one path, so all panes close together
                        // whichever one was named.
                        this.CloseFramePreview();
                    }
                        break;
                }
            }));
        }//End HandleItemActionEvent
    }//End Class
}//End Namespace
