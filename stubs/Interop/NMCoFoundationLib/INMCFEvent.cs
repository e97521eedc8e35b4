// Stand-in for the NMCoFoundation COM event: an event the player posts.
namespace NMCoFoundationLib
{
    public interface INMCFEvent
    {
    }
}
