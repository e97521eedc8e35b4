// Stand-in for the DirectShow null renderer filter class: no filter can be created here.
namespace SelleVan.Common.Interop
{
    public class NullRenderer
    {
        public NullRenderer()
        {
            throw ComStandIn.NotRegistered("NullRenderer");
        }
    }
}
