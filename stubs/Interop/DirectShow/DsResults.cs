// Stand-in for the DirectShow success codes.
namespace SelleVan.Common.Interop
{
    public enum DsResults
    {
        S_Ok = 0,
    }
}
