/*
 * Contract for converting between NMCoFoundationLib string enumerators and string-keyed
 * dictionaries and the .NET list and dictionary types. Only the string-to-variant dictionary
 * converts in both directions; the others go from library types to .NET.
 */
namespace MITETOR.Utils.Client.Interface
{
    using System.Collections.Generic;
    using NMCoFoundationLib;

    public interface INMCoFoundationConverter
    {
        IList<string> StringEnumeratorToStringList(INMCFStringEnumerator stringEnumerator);

        IDictionary<string, string> StringStringDictionaryToCSDictionary(INMCFConstStringStringDictionary stringStringDictionary);
        IDictionary<string, string> StringStringDictionaryEnumeratorToCSDictionary(INMCFStringStringDictionaryEnumerator stringStringDictionaryEnumerator);

        IDictionary<string, object> StringVariantDictionaryToCSDictionary(INMCFConstStringVariantDictionary stringVariantDictionary);
        INMCFConstStringVariantDictionary CSDictionaryToStringVariantDictionary(IDictionary<string, object> stringObjectDictionary);
    }
}
