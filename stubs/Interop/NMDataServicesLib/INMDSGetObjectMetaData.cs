// Stand-in for the NMDataServices COM metadata reader: extracts the metadata of the opened media object.
using NMCoFoundationLib;

namespace NMDataServicesLib
{
    public interface INMDSGetObjectMetaData
    {
        INMCFMediaObjectMetaData GetObjectMetaData(uint flags);
    }
}
