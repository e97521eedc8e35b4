// Stand-in for the NMCoFoundation COM read-only string-to-string dictionary: hands out an enumerator over its pairs.
namespace NMCoFoundationLib
{
    public interface INMCFConstStringStringDictionary
    {
        INMCFStringStringDictionaryEnumerator GetEnumerator();
    }
}
