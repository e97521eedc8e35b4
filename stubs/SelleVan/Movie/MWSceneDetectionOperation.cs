// Stand-in for the movie wizard's MWSceneDetectionOperation: a running scene detection that can be cancelled; the detector is absent, so it has always finished.

using System;

namespace SelleVan.Movie.Interface
{
    public class MWSceneDetectionOperation : IDisposable
    {
        public bool IsCancelled { get; private set; }

        public bool IsCompleted
        {
            get { return true; }
        }

        public void CancelAsync()
        {
            IsCancelled = true;
        }

        public void Dispose()
        {
        }
    }
}
