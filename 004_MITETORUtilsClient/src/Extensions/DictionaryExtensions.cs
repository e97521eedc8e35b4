/*
 * Looks up a key in any generic dictionary, returning the caller's fallback rather than throwing
 * when the key is absent.
 */
namespace MITETOR.Utils.Client.Extensions
{
    using System.Collections.Generic;

    public static class DictionaryExtensions
    {
        public static object SafeValueForKey<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey key, object fallback)
        {
            if (!dic.ContainsKey(key))
                return fallback;

            return dic[key];
        }
    }
}
