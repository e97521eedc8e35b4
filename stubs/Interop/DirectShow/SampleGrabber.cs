// Stand-in for the DirectShow sample grabber filter class: no filter can be created here.
namespace SelleVan.Common.Interop
{
    public class SampleGrabber
    {
        public SampleGrabber()
        {
            throw ComStandIn.NotRegistered("SampleGrabber");
        }
    }
}
