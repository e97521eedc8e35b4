// Stand-in for the movie wizard's MWSceneDetectionOperation: a running scene detection that can be cancelled and freed; the detector is absent, so there is nothing to stop or free.

using System;

namespace SelleVan.Movie.Interface
{
    public class MWSceneDetectionOperation : IDisposable
    {
        public void CancelAsync()
        {
        }

        public void Dispose()
        {
        }
    }
}
