// Stand-in for the NMTTranscoder COM type library: the chapter option of an item.
namespace NMTTranscoderLib
{
    public interface INMTranscoderOptionChapters
    {
    }
}
