// Stand-in for the editing engine's video renderer class: the engine is not installed, so it cannot be created.
namespace NEE
{
    public class NeVideoRenderClass
    {
        public NeVideoRenderClass()
        {
            throw NeComStandIn.NotRegistered("NeVideoRender");
        }
    }
}
