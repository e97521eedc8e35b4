/*
 * Layout math for the easy-mode timeline: it turns item durations in frames into pixel widths and
 * horizontal offsets, and turns offsets back into times. Each slot on the video track is an item's
 * thumbnail width plus TRANSITION_WIDTH and EASYMODE_ITEM_MARGIN. A thumbnail's width grows with
 * the item's length in whole seconds and with the model's Zoom relative to MaxZoom. Most methods
 * read the shared current easy-mode view model from
 * EditingViewSolution.EditViewModel.CurrentEasyModel and return 0 when it is null or the given UI
 * height is not positive. GetMarginFromTime and GetMusicTimeByMargin walk the track children in
 * order, building on GetVideoItemUIWidth and GetVideoItemStartPoint.
 */
using System;
using System.Windows;
using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    public static class EasyModeConstant
    {
        /// <summary>
        /// True only when the item directly follows an empty video item in the track; a null item
        /// gives false.
        /// </summary>
        static public Boolean IsMovieThemeOutVideo(EasyModeVideoItemViewModel item)
        {
            if(item != null)
            {
                if (item.PreviousItem is EasyModeEmptyVideoItemViewModel)
                {
                    return true;
                }
            }
            return false;
        }
        public static readonly double TRANSITION_RATIO = 0.25;
        public static readonly double ONE_FRAME_WIDTH = 12.0;
        public static readonly int ONE_WIDTH_FRAME_COUNT = 10;
        /// <summary>
        /// Added together with EASYMODE_ITEM_MARGIN to a thumbnail width to give the full slot an
        /// item takes on the track, in GetNoEasyItemUIWidth, GetVideoItemStartPoint and
        /// GetMusicTimeByMargin.
        /// </summary>
        public static readonly double TRANSITION_WIDTH = 27.0;
        public static readonly double MAGNET_WIDTH = 5.0;
        public static readonly double EASYMODE_ITEM_MARGIN = 7.0;
        public static readonly double EXPAND_ITEM_MARGIN = 33.0;
        public static readonly double THUMBAIL_HEIGHT = 97.0;
        public static readonly double THUMBAIL_PORTRAIT_HEIGHT = 197.0;

        public static readonly double INSERTLINE_HEIGHT = 132.0;
        public static readonly double INSERTLINE_PORTRAIT_HEIGHT = 212.0;

        public static readonly double EXPAND_ITEM_NORMAL_HEIGHT = 163.0;
        public static readonly double EXPAND_ITEM_PORTRAIT_HEIGHT = 243.0;

        public static readonly double LEFTMARGINTHUMBAIL = 10.0;
        public static readonly double RIGHTMARGINTHUMBAIL = 10.0;

        public static readonly long EMPTYVIDEOITEMDURATION = 1;

        public static readonly double MUSICEXPANDBUTTONWIDTH = 20;
        public static readonly double MUSICEREMAINWIDTH = 22;
        public static readonly double MINTRIMWIDTH = 10.0;

        public static readonly double MINZOOM = 1.0;

        /// <summary>
        /// Duration is in frames, so this tests for more than one second of frames; at 25 fps, 26
        /// frames give true and 25 give false.
        /// </summary>
        public static Boolean IsLargerThanOneSecond(double framerate, long duration)
        {
            if ((framerate == 29.97) && duration > 30L)
            {
                return true;
            }
            else if ((framerate == 23.976) && duration > 24L)
            {
                return true;
            }
            else if ((framerate == 59.94) && duration > 60L)
            {
                return true;
            }
            else if (duration > framerate)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Truncates toward zero, so 100 frames at 29.97 fps give 3 seconds, and anything under one
        /// second gives 0.
        /// </summary>
        static public long GetSecondsByFrames(double framerate, long duration)
        {
            return (long)(duration / framerate);
        }
        /// <summary>
        /// The base width is (height - 175) times the screen aspect ratio, with 4:3 for any screen
        /// type not listed. Items longer than one second are scaled by Zoom * wholeSeconds /
        /// MaxZoom, clamped to at least 1. For example, with Zoom 2, MaxZoom 10 and 300 frames at
        /// 30 fps, 10 seconds give a factor of 2, which doubles the width. Items of one second or
        /// less keep the base width.
        /// </summary>
        static public double GetVideoItemUIWidth(long duration, double easyModeUIHeight)
        {
            EasyModeViewModel easyMode = EditingViewSolution.EditViewModel.CurrentEasyModel;
            if (easyMode == null || easyModeUIHeight <= 0)
            {
                return 0;
            }
            double frameRate = easyMode.FrameRate;
            double aspectRatio = (double)4 / 3;
            switch (easyMode.ScreenType) {
                case ScreenViewType.Normal:
                    aspectRatio = (double)4 / 3;
                    break;
                case ScreenViewType.Wide:
                    aspectRatio = (double)16 / 9;
                    break;
                case ScreenViewType.Portrait:
                    aspectRatio = (double)9 / 16;
                    break;
            }
            double zoom = easyMode.Zoom;
            double maxZoom = easyMode.MaxZoom;
            double result = (easyModeUIHeight - 175) * aspectRatio;
            if (duration > frameRate)
            {
                long seconds = (long)(duration / frameRate);
                zoom = zoom * seconds / maxZoom;
                zoom = zoom > 1 ? zoom : 1;
                result = zoom * result;
            }
            return result;
        }
        /// <summary>
        /// Unscaled width of a one-second thumbnail; it is used as the per-second unit for empty
        /// items in GetVideoItemStartPoint.
        /// </summary>
        static public double GetMinVideoItemUIWidth(double easyModeUIHeight)
        {
            EasyModeViewModel easyMode = EditingViewSolution.EditViewModel.CurrentEasyModel;
            if (easyMode == null || easyModeUIHeight <= 0)
            {
                return 0;
            }
            double aspectRatio = (double)4 / 3;
            switch (easyMode.ScreenType)
            {
                case ScreenViewType.Normal:
                    aspectRatio = (double)4 / 3;
                    break;
                case ScreenViewType.Wide:
                    aspectRatio = (double)16 / 9;
                    break;
                case ScreenViewType.Portrait:
                    aspectRatio = (double)9 / 16;
                    break;
            }
            return (easyModeUIHeight - 176) * aspectRatio;
        }
        static public double GetNoEasyItemUIHeight(double easyModeUIHeight)
        {
            if (easyModeUIHeight <= 0)
            {
                return 0;
            }
            return easyModeUIHeight - 114;
        }
        /// <summary>
        /// Full slot width for a thumbnail, for example 100 + 27 + 7 = 134.
        /// </summary>
        static public double GetNoEasyItemUIWidth(double videoUIWidth)
        {
            return videoUIWidth + TRANSITION_WIDTH + EASYMODE_ITEM_MARGIN;
        }
        /// <summary>
        /// Both ends of each item's range are inclusive, so a time exactly on a boundary matches
        /// the earlier item; a time in no item gives 0.
        /// </summary>
        static public double GetVideoMarginByTime(long time, double easyModeUIHeight)
        {
            EasyModeViewModel easyMode = EditingViewSolution.EditViewModel.CurrentEasyModel;
            if (easyMode == null || easyModeUIHeight <= 0)
            {
                return 0;
            }
            EasyModeVideoTrackViewModel track = easyMode.VideoTrack;

            foreach (EasyModeVisualItemViewModel item in track.Children)
            {
                if (time >= item.StartTime && time <= item.StartTime + item.Duration)
                {
                    return GetVideoItemStartPoint(item.StartTime, easyModeUIHeight);
                }
            }
            return 0;
        }
        /// <summary>
        /// Returns the StartTime of the first child whose inclusive range holds the time, or 0 when
        /// none does, which looks the same as a match on an item starting at 0; track must be
        /// non-null.
        /// </summary>
        static public long GetVideoStartTimeByTime(long time, EasyModeVideoTrackViewModel track)
        {
            foreach(EasyModeVisualItemViewModel item in track.Children)
            {
                if (time >= item.StartTime && time <= item.StartTime + item.Duration)
                {
                    return item.StartTime;
                }
            }
            return 0;
        }
        /// <summary>
        /// Walks the children, adding the full slot of each item before the one holding the time.
        /// Inside that item it adds the leading transition and margin and then the proportional
        /// part of the thumbnail; a thumbnail of 200 and duration 100 at start + 25 adds 34 + 50.
        /// isCloseLeft decides whether a time equal to an item's end still counts inside that item.
        /// </summary>
        static public double GetMarginFromTime(long time, double easyModeUIHeight, bool isCloseLeft = false)
        {
            EasyModeViewModel easyMode = EditingViewSolution.EditViewModel.CurrentEasyModel;
            if (easyMode == null || easyModeUIHeight <= 0)
            {
                return 0;
            }
            EasyModeVideoTrackViewModel track = easyMode.VideoTrack;
            double offset = 0;
            EasyModeVideoItemViewModel lastVisualItem = null;
            double emptyItemWidth = 0;
            double lastZoom = 0;
            long lastVisualDuration = 0;
            foreach(EasyModeVideoItemViewModel item in track.Children)
            {
                // Despite its name, zoom holds the item's thumbnail width in pixels, not a factor.
                double zoom = GetVideoItemUIWidth(item.Duration, easyModeUIHeight);
                double visualItemWidth = GetNoEasyItemUIWidth(zoom);
                if(item is EasyModeEmptyVideoItemViewModel)
                {
                    offset += visualItemWidth;
                    // Remembered so that a trailing empty item can be taken back out when the time
                    // lies past the track.
                    emptyItemWidth = visualItemWidth;
                }
                else
                {
                    if (time >= item.StartTime && isCloseLeft == true ? time <= item.StartTime + item.Duration : time < item.StartTime + item.Duration)
                    {
                        offset += visualItemWidth - zoom;
                        offset += (time - item.StartTime) * zoom / item.Duration;

                        return offset;
                    }
                    else
                    {
                        offset += visualItemWidth;
                    }
                }
                lastVisualItem = item;
                if (!(item is EasyModeEmptyVideoItemViewModel))
                {
                    lastZoom = zoom;
                    lastVisualDuration = item.Duration;
                }
            }
            long trackDuration = track.Duration;
            long dis = time - trackDuration;
            // When the last child is an empty item, its width is removed so that positions past
            // the video end continue from the end of the last real item.
            if(lastVisualItem is EasyModeEmptyVideoItemViewModel)
            {
                offset -= emptyItemWidth;
            }
            if (dis > 0)
            {
                double framerate = easyMode.FrameRate;
                double aspectRatio = (double)4 / 3;
                switch (easyMode.ScreenType)
                {
                    case ScreenViewType.Normal:
                        aspectRatio = (double)4 / 3;
                        break;
                    case ScreenViewType.Wide:
                        aspectRatio = (double)16 / 9;
                        break;
                    case ScreenViewType.Portrait:
                        aspectRatio = (double)9 / 16;
                        break;
                }
                double zoom = easyMode.Zoom;
                double maxZoom = easyMode.MaxZoom;
                double itemWidth = (easyModeUIHeight - 176) * aspectRatio + TRANSITION_WIDTH + EASYMODE_ITEM_MARGIN;
                // If music or narration run past the video, the overflow is spread over one slot
                // sized by that audio duration with the same zoom rule as GetVideoItemUIWidth.
                // Otherwise it is extrapolated at the last real item's pixels per frame.
                long maxAudioDur = Math.Max(easyMode.MusicTrack.BeyondVideoSegmentDuration, easyMode.NarrationTrack.BeyondVideoSegmentDuration);
                double itemOffset = 0;
                if(maxAudioDur > 0)
                {
                    
                    if (maxAudioDur > framerate)
                    {
                        long seconds = (long)(maxAudioDur / framerate);
                        zoom = zoom * seconds / maxZoom;
                        zoom = zoom > 1 ? zoom : 1;
                        itemWidth *= zoom;
                    }
                    itemOffset = dis * itemWidth / maxAudioDur;
                }
                else
                {
                    itemOffset = dis * lastZoom / lastVisualDuration;
                }
                
                offset += itemOffset;
            }
            return offset;
        }
        /// <summary>
        /// Inverse of GetMarginFromTime: it maps a horizontal offset to a time. A trailing empty
        /// item ends the walk. Items whose start-point lookup gives 0 are skipped, since a matched
        /// item always gets at least EASYMODE_ITEM_MARGIN.
        /// </summary>
        static public long GetMusicTimeByMargin(double offset, double easyModeUIHeight)
        {
            EasyModeViewModel easyMode = EditingViewSolution.EditViewModel.CurrentEasyModel;
            if (easyMode == null || easyModeUIHeight <= 0)
            {
                return 0;
            }
            EasyModeVideoTrackViewModel track = easyMode.VideoTrack;
            double frameRate = easyMode.FrameRate;
            double minItemWidth = GetMinVideoItemUIWidth(easyModeUIHeight);
            double transitionWidth = TRANSITION_WIDTH;
            double marginWidth = EASYMODE_ITEM_MARGIN;
            double zoom = easyMode.Zoom;
            long time = 0;
            Boolean findOne = false;
            double totalOffset = 0;
            long videoDur = 0;
            double videoZoom = 0;
            foreach(EasyModeVisualItemViewModel item in track.Children)
            {
                if(item is EasyModeEmptyVideoItemViewModel && track.Children[track.Children.Count - 1] == item)
                {
                    break;
                }
                if (GetVideoItemStartPoint(item.StartTime, easyModeUIHeight) != 0)
                {
                    double itemWidth = GetVideoItemUIWidth(item.Duration, easyModeUIHeight);
                    videoDur = item.Duration;
                    videoZoom = itemWidth;
                    double lastItemOffset = totalOffset;
                    if (offset > lastItemOffset && offset <= (totalOffset + transitionWidth + itemWidth + marginWidth))
                    {
                        // Offsets inside an item's leading margin and transition snap to the start
                        // of its thumbnail, so they map to item.StartTime. For example, with
                        // totalOffset 0 and a 200-pixel thumbnail for 100 frames, an offset of 20
                        // snaps to 34 and gives StartTime, and 134 gives StartTime + 50.
                        if (offset >= lastItemOffset && offset <= (totalOffset + marginWidth + transitionWidth))
                        {
                            offset = totalOffset + marginWidth + transitionWidth;
                        }

                        findOne = true;
                        double dis = offset - totalOffset - marginWidth - transitionWidth;
                        time = item.StartTime + (long)(dis * item.Duration / itemWidth);
                        
                        break;
                    }
                    else
                    {
                        totalOffset += itemWidth + transitionWidth + marginWidth;
                    }
                }
            }
            // Past the last item, the time beyond the video end is scaled linearly between the
            // track end in pixels (totalOffset) and the project end position from
            // GetMarginFromTime. When those two positions coincide, it falls back to the last
            // item's frames per pixel.
            if (!findOne)
            {
                double dis = offset - totalOffset;
                double itemOff = GetMarginFromTime(easyMode.Duration, easyModeUIHeight);
                long pianoDiff = 0;
                if(!DoubleUtilities.AreClose(itemOff - totalOffset, 0))
                {
                    pianoDiff = (long)((easyMode.Duration - easyMode.VideoTrack.Duration) * dis / (itemOff - totalOffset));
                }
                else
                {
                    pianoDiff = (long)(dis * videoDur / videoZoom);
                }
                time = track.Duration + pianoDiff;
            }
            return time;
        }
        /// <summary>
        /// Inverse of ConvertTimeToUIWidth: zoom 12 and width 24 give round(24 * 10 / 12) = 20
        /// frames.
        /// </summary>
        private static long ConvertUIWidthToTime(double zoom, double width)
        {
            return (long)Math.Round(width * ONE_WIDTH_FRAME_COUNT / zoom);
        }
        private static double ConvertTimeToUIWidth(double zoom, long time)
        {
            return time * zoom / ONE_WIDTH_FRAME_COUNT;
        }
        /// <summary>
        /// Linear position inside a text item: time 150, start 100, duration 200 and width 400 give
        /// 100 pixels.
        /// </summary>
        public static double GetTextTimeMargin(long time, long textStartTime, long duration, double textWidth)
        {
            return (time - textStartTime) * textWidth / duration;
        }
        /// <summary>
        /// Starts at EASYMODE_ITEM_MARGIN and adds a transition, a margin and a thumbnail width for
        /// each child before the one whose StartTime matches exactly. It returns 0 when no child
        /// matches.
        /// </summary>
        static public double GetVideoItemStartPoint(long startTime, double easyModeUIHeight)
        {
            EasyModeViewModel easyMode = EditingViewSolution.EditViewModel.CurrentEasyModel;
            if (easyMode == null || easyModeUIHeight <= 0)
            {
                return 0;
            }
            EasyModeVideoTrackViewModel track = easyMode.VideoTrack;
            double framerate = easyMode.FrameRate;
            double minItem = GetMinVideoItemUIWidth(easyModeUIHeight);
            double oneSecondWidth = minItem + TRANSITION_WIDTH + EASYMODE_ITEM_MARGIN;
            double zoom = easyMode.Zoom;

            double result = EASYMODE_ITEM_MARGIN;
            for (int i = 0; i < track.Children.Count; i++)
            {
                EasyModeVisualItemViewModel viewModel = track.Children[i] as EasyModeVisualItemViewModel;
                if(startTime == viewModel.StartTime)
                {
                    return result;
                }
                // This starts as the minimum one-second width. An empty item uses its whole
                // seconds times that width, so 90 frames at 30 fps give three units and under one
                // second gives 0; an empty item of zero duration keeps one unit.
                double viewItemWidth = oneSecondWidth - TRANSITION_WIDTH - EASYMODE_ITEM_MARGIN;
                if(viewModel is EasyModeEmptyVideoItemViewModel)
                {
                    long duration = (viewModel as EasyModeEmptyVideoItemViewModel).Duration;
                    if(duration != 0L)
                    {
                        viewItemWidth = GetSecondsByFrames(framerate, duration) * viewItemWidth;
                    }
                }
                else
                {
                    viewItemWidth = GetVideoItemUIWidth(viewModel.Duration, easyModeUIHeight);
                }
                result += TRANSITION_WIDTH + EASYMODE_ITEM_MARGIN + viewItemWidth;
            }
            return 0;
        }
    }
}
