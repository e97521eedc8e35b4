// Stand-in for the NMTTranscoder COM type library: the registry of callbacks of a transcoder; Register gives the id Unregister takes.
namespace NMTTranscoderLib
{
    public interface INMTranscoderOptionCallbackRegistry
    {
        int Register(object callback);
        void Unregister(int callbackId);
    }
}
