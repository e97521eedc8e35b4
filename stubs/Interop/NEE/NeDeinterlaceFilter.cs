// Stand-in for the editing engine's deinterlace filter class: the engine is not installed, so it cannot be created.
namespace NEE
{
    public class NeDeinterlaceFilter
    {
        public NeDeinterlaceFilter()
        {
            throw NeComStandIn.NotRegistered("NeDeinterlaceFilter");
        }
    }
}
