using System;
using SelleVan.Common.Interop;

namespace SelleVan.Common
{
    /// <summary>
    /// Builds the graph for a media file: the file source, its video branch (made by the player
    /// kind) and the audio renderer, as the source's media type asks. A failure is reported as
    /// MediaFailed.
    /// </summary>
    internal abstract class MediaFileBuilder : DirectShowBuilder
    {
        protected abstract void ConnectVideo(IBaseFilter source);

        public override void BuildGraph(PlayBackSource source)
        {
            try
            {
                FreeResources();
                bool hasVideo = source.MediaType != PlaybackMediaType.IsAudio;
                bool hasAudio = source.MediaType != PlaybackMediaType.IsVideo;
                IBaseFilter sourceFilter = CreateNeFileSrcXFilter(source.MediaFileName, hasVideo, source.SpeedRatio, source.OutSize, 0, source.AudioIndex, source.IsInterlacedVideo);
                if (hasVideo)
                {
                    ConnectVideo(sourceFilter);
                }
                if (hasAudio)
                {
                    ConnectAudioRenderer(sourceFilter);
                }
                SetupFilterGraph();
                NotifyMediaOpened();
            }
            catch (Exception e)
            {
                NVTrace.ExceptionOutput(e);
                NotifyMediaFailed(e);
            }
        }

        public override void BuildGraphAsync(PlayBackSource source)
        {
            Dispatcher.BeginInvoke(new Action(() => BuildGraph(source)));
        }
    }

    /// <summary>
    /// Builds the graph for an editing-engine timeline: the engine filter, its video branch (made
    /// by the player kind) and the audio renderer. Without IsRebuild an existing engine filter just
    /// loads the new timeline.
    /// </summary>
    internal abstract class TimelineBuilder : DirectShowBuilder
    {
        protected abstract void ConnectVideo(IBaseFilter source);

        public override void BuildGraph(PlayBackSource source)
        {
            try
            {
                NEE.NeEditingEngineFilter engine = _sourceFilter as NEE.NeEditingEngineFilter;
                if (!source.IsRebuild && engine != null)
                {
                    AdjustMemoryThresholdByTimeLine(source.Timeline);
                    engine.LoadTimeline(source.Timeline);
                    NotifyMediaUpdated();
                    return;
                }

                FreeResources();
                IBaseFilter sourceFilter = CreateEditingEngineFilter(source.Timeline);
                ConnectVideo(sourceFilter);
                ConnectAudioRenderer(sourceFilter);
                SetupFilterGraph();
                NotifyMediaOpened();
            }
            catch (Exception e)
            {
                NVTrace.ExceptionOutput(e);
                NotifyMediaFailed(e);
            }
        }

        public override void BuildGraphAsync(PlayBackSource source)
        {
            Dispatcher.BeginInvoke(new Action(() => BuildGraph(source)));
        }
    }

    /// <summary>
    /// Media file into a bitmap: colour conversion, the sample grabber and a null renderer.
    /// </summary>
    internal class GrabberMediaFileBuilder : MediaFileBuilder
    {
        protected override void ConnectVideo(IBaseFilter source)
        {
            ConnectNullRenderer(ConnectGrabberFilter(ConnectColorCvrtFilter(source)));
        }
    }

    /// <summary>
    /// Timeline into a bitmap through the engine's own video renderer and its grabber callback.
    /// </summary>
    internal class GrabberTimelineBuilder : TimelineBuilder
    {
        protected override void ConnectVideo(IBaseFilter source)
        {
            ConnectNeVideoRender(source);
        }
    }

    /// <summary>
    /// Media file into Direct3D surfaces through the VMR-9 custom allocator.
    /// </summary>
    internal class D3DImageMediaFileBuilder : MediaFileBuilder
    {
        protected override void ConnectVideo(IBaseFilter source)
        {
            ConnectVMR9CusAllc(source);
        }
    }

    /// <summary>
    /// Timeline into Direct3D surfaces through the VMR-9 custom allocator.
    /// </summary>
    internal class D3DImageTimelineBuilder : TimelineBuilder
    {
        protected override void ConnectVideo(IBaseFilter source)
        {
            ConnectVMR9CusAllc(source);
        }
    }

    /// <summary>
    /// Media file into the player's native window (HWndVideo) through the windowless VMR-9.
    /// </summary>
    internal class HWndMediaFileBuilder : MediaFileBuilder
    {
        protected override void ConnectVideo(IBaseFilter source)
        {
            ConnectVMRHwnd(source, HWndVideo);
        }
    }

    /// <summary>
    /// Timeline into the player's native window (HWndVideo) through the windowless VMR-9.
    /// </summary>
    internal class HWndTimelineBuilder : TimelineBuilder
    {
        protected override void ConnectVideo(IBaseFilter source)
        {
            ConnectVMRHwnd(source, HWndVideo);
        }
    }
}
