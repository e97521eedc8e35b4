// Stand-in for the NMTTranscoder COM type library: an item (title, stream) of a source the transcoder reads, with its children, options and metadata.
using NMCoFoundationLib;

namespace NMTTranscoderLib
{
    public interface INMTranscoderItemConfigurator
    {
        int GetChildItemCount();
        string GetChildItemId(int index);
        INMTranscoderItemConfigurator GetChildItemConfigurator(string itemId);
        INMTranscoderOptions GetItemOptions();
        INMCFConstStringVariantDictionary GetItemMetaInformation();
    }
}
