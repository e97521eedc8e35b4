// Stand-in for the NMDataServices COM stream creator: opens a stream on a device file.
using System.Runtime.InteropServices.ComTypes;

namespace NMDataServicesLib
{
    public interface INMDSCreateStream
    {
        IStream CreateStream();
    }
}
