// Stand-in for the DirectShow graph builder interface: connects pins.
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IGraphBuilder : IFilterGraph
    {
        [PreserveSig]
        int Connect(IPin ppinOut, IPin ppinIn);
    }
}
