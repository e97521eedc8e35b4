// Stand-in for the DirectShow success codes: the codes the players compare the graph's answers with.
namespace SelleVan.Common.Interop
{
    public enum DsResults
    {
        S_Ok = 0,
    }
}
