// Stand-in for the DirectShow filter graph interface: the filters of a graph.
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IFilterGraph
    {
        [PreserveSig]
        int AddFilter(IBaseFilter pFilter, string pName);

        [PreserveSig]
        int RemoveFilter(IBaseFilter pFilter);

        [PreserveSig]
        int FindFilterByName(string pName, out IBaseFilter ppFilter);

        [PreserveSig]
        int ConnectDirect(IPin ppinOut, IPin ppinIn, AMMediaType pmt);

        [PreserveSig]
        int Disconnect(IPin ppin);
    }
}
