// Stand-in for the DirectShow filter graph class: no graph can be created here.
namespace SelleVan.Common.Interop
{
    public class FilterGraph
    {
        public FilterGraph()
        {
            throw ComStandIn.NotRegistered("FilterGraph");
        }
    }
}
