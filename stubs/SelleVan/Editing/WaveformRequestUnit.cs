// Stand-in for the editing engine's WaveformRequestUnit: one request for the waveform of a clip's audio (source, stream, span, columns; only its id and column count are kept).

namespace SelleVan.Editing
{
    public class WaveformRequestUnit
    {
        public WaveformRequestUnit(string id, string sourcePath, int audioStreamId, long startTime, long duration, int pointCount, long mediaDuration)
        {
            ID = id;
            PointCount = pointCount;
        }

        public string ID { get; private set; }

        public int PointCount { get; private set; }
    }
}
