// Stand-in for the editing engine's file source filter class: the engine is not installed, so it cannot be created.
namespace NEE
{
    public class NeFileSrcFilterXClass
    {
        public NeFileSrcFilterXClass()
        {
            throw NeComStandIn.NotRegistered("NeFileSrcFilterX");
        }
    }
}
