// Stand-in for the DirectShow audio renderer filter class: no audio device is available here.
namespace SelleVan.Common.Interop
{
    public class AudioRender
    {
        public AudioRender()
        {
            throw ComStandIn.NotRegistered("AudioRender");
        }
    }
}
