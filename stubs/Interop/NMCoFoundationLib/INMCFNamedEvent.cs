// Stand-in for the NMCoFoundation COM named event: an event with its name.
namespace NMCoFoundationLib
{
    public interface INMCFNamedEvent : INMCFEvent
    {
        string GetName();
    }
}
