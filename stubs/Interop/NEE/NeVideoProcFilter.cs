// Stand-in for the editing engine's video processor filter class: the engine is not installed, so it cannot be created.
namespace NEE
{
    public class NeVideoProcFilter
    {
        public NeVideoProcFilter()
        {
            throw NeComStandIn.NotRegistered("NeVideoProcFilter");
        }
    }
}
