// Stand-in for the NMTTranscoder COM type library: the callback the DVD reader calls when an item of the disc changes.
namespace NMTTranscoderLib
{
    public interface INMTCallbackVideoDvdItemChange
    {
        void OnVideoDvdItemChange(string bstrItemId);
    }
}
