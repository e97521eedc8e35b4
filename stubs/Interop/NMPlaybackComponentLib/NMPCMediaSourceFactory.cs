// Stand-in for the NMPlaybackComponent COM type library (the preview player): the media source factory.
namespace NMPlaybackComponentLib
{
    public interface NMPCMediaSourceFactory
    {
        INMPCMediaSource CreateMediaSource(System.Uri uri, System.Runtime.InteropServices.ComTypes.IStream stream);
        INMPCMediaSource CreateMediaSourceByUri(string uri);
        INMPCMediaSource CreateMediaSourceByStream(System.Runtime.InteropServices.ComTypes.IStream stream);
    }
}
