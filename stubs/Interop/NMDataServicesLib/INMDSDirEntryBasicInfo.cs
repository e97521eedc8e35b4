// Stand-in for the NMDataServices COM directory entry info: the size of the opened file.
namespace NMDataServicesLib
{
    public interface INMDSDirEntryBasicInfo
    {
        NMDSInt64 GetFileSize();
    }
}
