// Stand-in for the NMCoFoundation COM read-only string list: hands out an enumerator over its strings.
namespace NMCoFoundationLib
{
    public interface INMCFConstStringList
    {
        INMCFStringEnumerator GetEnumerator();
    }
}
