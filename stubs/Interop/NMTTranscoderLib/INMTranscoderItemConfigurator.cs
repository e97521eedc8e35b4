// Stand-in for the NMTTranscoder COM type library: an item (title, stream) of a source the transcoder reads, with its options and metadata.
namespace NMTTranscoderLib
{
    public interface INMTranscoderItemConfigurator
    {
    }
}
