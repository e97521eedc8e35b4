// Stand-in for the editing engine's resize filter class: the engine is not installed, so it cannot be created.
namespace NEE
{
    public class NeResizeFilter
    {
        public NeResizeFilter()
        {
            throw NeComStandIn.NotRegistered("NeResizeFilter");
        }
    }
}
