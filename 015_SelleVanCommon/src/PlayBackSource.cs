using System;
using System.Windows;
using NEE;

namespace SelleVan.Common
{
    /// <summary>
    /// What a player opens: a media file (with its stream, speed and start/stop positions) or an
    /// editing-engine timeline. A stop position of -1 or 0 means the end of the media.
    /// </summary>
    public class PlayBackSource
    {
        private PlayBackSource()
        {
            SpeedRatio = 1.0;
            AudioIndex = -1;
            StartPosition = -1;
            StopPosition = -1;
        }

        internal PlayBackSourceType Type { get; private set; }

        internal PlaybackMediaType MediaType { get; private set; }

        public string MediaFileName { get; private set; }

        public double SpeedRatio { get; private set; }

        public int AudioIndex { get; private set; }

        public long StartPosition { get; private set; }

        public long StopPosition { get; private set; }

        public bool IsInterlacedVideo { get; private set; }

        /// <summary>
        /// The size the video is rendered at; an empty size is filled in by the player from its own size.
        /// </summary>
        public Size OutSize { get; set; }

        public NeTimeline Timeline { get; private set; }

        public string TimelineId { get; private set; }

        /// <summary>
        /// Set when the timeline's video format changed and the graph has to be built again.
        /// </summary>
        public bool IsRebuild { get; set; }

        private static PlayBackSource CreateMediaFile(PlaybackMediaType mediaType, string fileName, double speedRatio, int audioIndex, long start, long stop, bool isInterlacedVideo)
        {
            PlayBackSource source = new PlayBackSource();
            source.Type = PlayBackSourceType.MediaFile;
            source.MediaType = mediaType;
            source.MediaFileName = fileName;
            source.SpeedRatio = speedRatio;
            source.AudioIndex = audioIndex;
            source.StartPosition = start;
            source.StopPosition = stop;
            source.IsInterlacedVideo = isInterlacedVideo;
            return source;
        }

        public static PlayBackSource CreateVideoSource(string fileName)
        {
            return CreateVideoSource(fileName, 1.0, -1, -1, false);
        }

        public static PlayBackSource CreateVideoSource(string fileName, double speedRatio, long start, long stop, bool isInterlacedVideo)
        {
            return CreateMediaFile(PlaybackMediaType.IsVideo, fileName, speedRatio, -1, start, stop, isInterlacedVideo);
        }

        public static PlayBackSource CreateAudioSource(string fileName, int audioIndex, double speedRatio, long start, long stop)
        {
            // A speed ratio of zero or below plays at normal speed.
            return CreateMediaFile(PlaybackMediaType.IsAudio, fileName, speedRatio > 0 ? speedRatio : 1.0, audioIndex, start, stop, false);
        }

        public static PlayBackSource CreateAVSource(string fileName, int audioIndex, long start, long stop)
        {
            return CreateAVSource(fileName, audioIndex, start, stop, false);
        }

        public static PlayBackSource CreateAVSource(string fileName, int audioIndex, long start, long stop, bool isInterlacedVideo)
        {
            return CreateMediaFile(PlaybackMediaType.IsVideoAudio, fileName, 1.0, audioIndex, start, stop, isInterlacedVideo);
        }

        public static PlayBackSource CreateAVSource(string fileName, int audioIndex, long start, long stop, bool isInterlacedVideo, bool isRebuild)
        {
            PlayBackSource source = CreateAVSource(fileName, audioIndex, start, stop, isInterlacedVideo);
            source.IsRebuild = isRebuild;
            return source;
        }

        public static PlayBackSource CreateTimeline(NeTimeline timeline, string timelineId, bool isRebuild, long startTime)
        {
            PlayBackSource source = new PlayBackSource();
            source.Type = PlayBackSourceType.Timeline;
            source.Timeline = timeline;
            source.TimelineId = timelineId;
            source.IsRebuild = isRebuild;
            source.StartPosition = startTime;
            return source;
        }
    }
}
