// Stand-in for the DirectShow filter interface: the type the players hold their filters as.
namespace SelleVan.Common.Interop
{
    public interface IBaseFilter
    {
    }
}
