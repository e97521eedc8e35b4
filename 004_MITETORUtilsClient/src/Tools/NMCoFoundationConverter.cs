/*
 * Converts NMCoFoundationLib enumerators and dictionaries into .NET lists and dictionaries, and
 * converts a .NET dictionary back into the library's string-variant dictionary. Each conversion
 * into .NET returns an empty collection for null input. Each one advances the source with MoveNext
 * before reading the current entry.
 */
namespace MITETOR.Utils.Client.Tools
{
    using System.Collections.Generic;
    using NMCoFoundationLib;
    using MITETOR.Utils.Client.Interface;

    public class NMCoFoundationConverter : INMCoFoundationConverter
    {
        public IList<string> StringEnumeratorToStringList(INMCFStringEnumerator stringEnumerator)
        {
            IList<string> stringList = new List<string>();

            if (null == stringEnumerator)
                return stringList;

            string currentValue = string.Empty;
            while (stringEnumerator.MoveNext())
            {
                // Null and empty strings are skipped, so the list can be shorter than the
                // enumeration. For example, an enumeration of a, an empty string, then b yields
                // two entries.
                if (!string.IsNullOrEmpty(currentValue = stringEnumerator.GetCurrent()))
                {
                    stringList.Add(currentValue);
                }
            }

            return stringList;
        }

        public IDictionary<string, string> StringStringDictionaryToCSDictionary(INMCFConstStringStringDictionary stringStringDictionary)
        {
            if (null == stringStringDictionary)
                return new Dictionary<string, string>();

            return StringStringDictionaryEnumeratorToCSDictionary(stringStringDictionary.GetEnumerator());
        }

        public IDictionary<string, string> StringStringDictionaryEnumeratorToCSDictionary(INMCFStringStringDictionaryEnumerator stringStringDictionaryEnumerator)
        {
            IDictionary<string, string> stringDictionary = new Dictionary<string, string>();

            if (null == stringStringDictionaryEnumerator)
                return stringDictionary;

            while (stringStringDictionaryEnumerator.MoveNext())
            {
                // Indexer assignment means a repeated key keeps its last value instead of
                // throwing.
                stringDictionary[stringStringDictionaryEnumerator.GetKey()] = stringStringDictionaryEnumerator.GetValue();
            }

            return stringDictionary;
        }

        public IDictionary<string, object> StringVariantDictionaryToCSDictionary(INMCFConstStringVariantDictionary stringVariantDictionary)
        {
            IDictionary<string, object> dic = new Dictionary<string, object>();

            if (null == stringVariantDictionary)
                return dic;

            INMCFStringVariantDictionaryEnumerator enumerator = stringVariantDictionary.GetEnumerator();

            while (enumerator.MoveNext())
            {
                // As with string dictionaries, a repeated key keeps its last value.
                dic[enumerator.GetKey()] = enumerator.GetValue();
            }

            return dic;
        }

        public INMCFConstStringVariantDictionary CSDictionaryToStringVariantDictionary(IDictionary<string, object> stringObjectDictionary)
        {
            NMCFStringVariantDictionaryClass dic = new NMCFStringVariantDictionaryClass();
            // This direction has no null check, so a null dictionary throws when its Keys are
            // read.
            foreach (string key in stringObjectDictionary.Keys)
            {
                dic.SetValue(key, stringObjectDictionary[key]);
            }
            return dic;
        }
    }
}
