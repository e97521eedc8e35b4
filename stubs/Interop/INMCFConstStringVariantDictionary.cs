// Stand-in for the NMCoFoundation COM read-only string-to-variant dictionary: hands out an enumerator over its pairs.
namespace NMCoFoundationLib
{
    public interface INMCFConstStringVariantDictionary
    {
        INMCFStringVariantDictionaryEnumerator GetEnumerator();

        /// <summary>The value stored under the key; null when there is none.</summary>
        object GetValue(string key);
    }
}
