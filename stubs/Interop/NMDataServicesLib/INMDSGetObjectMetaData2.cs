// Stand-in for the NMDataServices COM metadata reader with a property list: extracts only the named properties.
using NMCoFoundationLib;

namespace NMDataServicesLib
{
    public interface INMDSGetObjectMetaData2
    {
        INMCFMediaObjectMetaData GetObjectMetaData(uint flags, INMCFConstStringList includeSet);
    }
}
