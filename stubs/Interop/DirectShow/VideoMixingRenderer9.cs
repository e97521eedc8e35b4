// Stand-in for the DirectShow VMR-9 video renderer class: no video device is available here.
namespace SelleVan.Common.Interop
{
    public class VideoMixingRenderer9
    {
        public VideoMixingRenderer9()
        {
            throw ComStandIn.NotRegistered("VideoMixingRenderer9");
        }
    }
}
