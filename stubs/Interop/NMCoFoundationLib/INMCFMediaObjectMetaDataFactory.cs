// Stand-in for the NMCoFoundation COM metadata factory: creates empty metadata containers.
namespace NMCoFoundationLib
{
    public interface INMCFMediaObjectMetaDataFactory
    {
        INMCFMediaObjectMetaData CreateContainer();
    }
}
