// Stand-in for the editing engine's WaveformProducer: reads the waveforms of clips' audio.
// The audio decoder is not installed: each request finishes at once with no samples read.

using System;
using System.Collections.Generic;

namespace SelleVan.Editing
{
    public class WaveformProducer
    {
        public event EventHandler<WaveformProducerEventArgs> WaveformProduceStateChanged;

        public void AssignNewTask(IList<WaveformRequestUnit> requests)
        {
            foreach (WaveformRequestUnit request in requests)
            {
                WaveformResult result = new WaveformResult(new WaveRange[Math.Max(0, request.PointCount)], 0);
                result.WaveformRequestUnit = request;
                EventHandler<WaveformProducerEventArgs> handler = WaveformProduceStateChanged;
                if (handler != null)
                {
                    handler(this, new WaveformProducerEventArgs(WaveformProducerEvent.TaskFinishedEvent, result));
                }
            }
        }
    }
}
