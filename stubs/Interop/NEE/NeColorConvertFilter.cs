// Stand-in for the editing engine's colour conversion filter class: the engine is not installed, so it cannot be created.
namespace NEE
{
    public class NeColorConvertFilter
    {
        public NeColorConvertFilter()
        {
            throw NeComStandIn.NotRegistered("NeColorConvertFilter");
        }
    }
}
