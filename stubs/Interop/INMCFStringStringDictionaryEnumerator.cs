// Stand-in for the NMCoFoundation COM string-to-string dictionary enumerator: walks key/value pairs.
namespace NMCoFoundationLib
{
    public interface INMCFStringStringDictionaryEnumerator
    {
        bool MoveNext();
        string GetKey();
        string GetValue();
    }
}
