// Stand-in for the editing engine's source filter class: the engine is not installed, so it cannot be created.
namespace NEE
{
    public class NeEditingEngineFilterClass
    {
        public NeEditingEngineFilterClass()
        {
            throw NeComStandIn.NotRegistered("NeEditingEngineFilter");
        }
    }
}
