// Stand-in for the editing engine's audio renderer class: the engine is not installed, so it cannot be created.
namespace NEE
{
    public class NeAudioRender
    {
        public NeAudioRender()
        {
            throw NeComStandIn.NotRegistered("NeAudioRender");
        }
    }
}
