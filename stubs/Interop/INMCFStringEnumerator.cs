// Stand-in for the NMCoFoundation COM string enumerator: walks a list of strings.
namespace NMCoFoundationLib
{
    public interface INMCFStringEnumerator
    {
        bool MoveNext();
        string GetCurrent();
    }
}
