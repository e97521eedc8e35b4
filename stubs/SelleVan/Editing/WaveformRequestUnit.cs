// Stand-in for the editing engine's WaveformRequestUnit: one request for the waveform of a clip's audio (source, stream, span, columns).

namespace SelleVan.Editing
{
    public class WaveformRequestUnit
    {
        public WaveformRequestUnit(string id, string sourcePath, int audioStreamId, long startTime, long duration, int pointCount, long mediaDuration)
        {
            ID = id;
            SourcePath = sourcePath;
            AudioStreamId = audioStreamId;
            StartTime = startTime;
            Duration = duration;
            PointCount = pointCount;
            MediaDuration = mediaDuration;
        }

        public string ID { get; private set; }

        public string SourcePath { get; private set; }

        public int AudioStreamId { get; private set; }

        public long StartTime { get; private set; }

        public long Duration { get; private set; }

        public int PointCount { get; private set; }

        public long MediaDuration { get; private set; }
    }
}
