// Stand-in for the NMPlaybackComponent COM type library (the preview player): the media source factory class; the player is not installed, so every source request fails.
namespace NMPlaybackComponentLib
{
    using System;
    using System.Runtime.InteropServices.ComTypes;

    public class NMPCMediaSourceFactoryClass : NMPCMediaSourceFactory
    {
        public INMPCMediaSource CreateMediaSource(Uri uri, IStream stream) { throw NotInstalled.Error(); }
        public INMPCMediaSource CreateMediaSourceByUri(string uri) { throw NotInstalled.Error(); }
        public INMPCMediaSource CreateMediaSourceByStream(IStream stream) { throw NotInstalled.Error(); }
    }
}
