// Stand-in for the NMTTranscoder COM type library: the options of a transcoder or item, each found by its id.
namespace NMTTranscoderLib
{
    public interface INMTranscoderOptions
    {
        bool IsOptionSupported(string optionId);
        object GetOption(string optionId);
    }
}
