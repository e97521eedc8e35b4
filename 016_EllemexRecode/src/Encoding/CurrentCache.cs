using System.Collections.Generic;
using Ellemex.Recode.CommonContracts.Encoding;

namespace Ellemex.Recode.Encoding.PTT
{
    /// <summary>
    /// The allowed values of an encoder property as read once from the profile.
    /// </summary>
    public class CurrentCache<T>
    {
        public PropertyRestriction Restriction { get; set; }
        public List<T> SupportedValues { get; set; }
        public SupportedValueRange<T> SupportedRange { get; set; }
    }
}
