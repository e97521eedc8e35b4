// Stand-in for the NMDataServices COM metadata writer: writes metadata into the media file and lists what it could not write.
using NMCoFoundationLib;

namespace NMDataServicesLib
{
    public interface INMDSSetObjectMetaData2
    {
        INMCFConstStringList SetObjectMetaData(uint flags, INMCFMediaObjectMetaData metaData);
    }
}
