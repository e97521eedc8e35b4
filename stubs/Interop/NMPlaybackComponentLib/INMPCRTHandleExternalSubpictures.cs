// Stand-in for the NMPlaybackComponent COM type library (the preview player): external subtitle files.
namespace NMPlaybackComponentLib
{
    public interface INMPCRTHandleExternalSubpictures
    {
        void HandleExternalSubpicturesAddFromStream(System.Runtime.InteropServices.ComTypes.IStream stream, string extension);
    }
}
