// Stand-in for the editing engine's WaveformProducerEventArgs: a report of the waveform producer and its result (a WaveformResult).

using System;

namespace SelleVan.Editing
{
    public class WaveformProducerEventArgs : EventArgs
    {
        public WaveformProducerEventArgs(WaveformProducerEvent waveformProducerEvent, object userData)
        {
            WaveformProducerEvent = waveformProducerEvent;
            UserData = userData;
        }

        public WaveformProducerEvent WaveformProducerEvent { get; private set; }

        public object UserData { get; private set; }
    }
}
