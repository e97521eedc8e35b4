using System.Collections.Generic;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.SmmBasics.Query.Filters
{
    /// <summary>
    /// Lets through the keys of a key set; a filter without a key set lets every key through.
    /// </summary>
    public class PropertyKeyFilter
    {
        private readonly HashSet<IPropertyKey> keys;

        public PropertyKeyFilter(IEnumerable<IPropertyKey> keySet)
        {
            keys = keySet == null ? null : new HashSet<IPropertyKey>(keySet);
        }

        public bool Accepts(IPropertyKey key)
        {
            return key != null && (keys == null || keys.Contains(key));
        }
    }
}
