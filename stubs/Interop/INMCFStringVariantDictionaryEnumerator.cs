// Stand-in for the NMCoFoundation COM string-to-variant dictionary enumerator: walks key/value pairs.
namespace NMCoFoundationLib
{
    public interface INMCFStringVariantDictionaryEnumerator
    {
        bool MoveNext();
        string GetKey();
        object GetValue();
    }
}
