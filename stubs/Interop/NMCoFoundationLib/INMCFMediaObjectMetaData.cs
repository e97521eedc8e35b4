// Stand-in for the NMCoFoundation COM media object metadata: the general container and one container per stream.
namespace NMCoFoundationLib
{
    public interface INMCFMediaObjectMetaData
    {
        INMCFPropertyContainer GetGeneralMetaData();

        int GetStreamCount();

        INMCFPropertyContainer GetStreamMetaData(int index);
    }
}
