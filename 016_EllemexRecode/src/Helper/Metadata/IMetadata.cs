using System.Collections.Generic;

namespace Ellemex.Recode.Helper.Metadata
{
    /// <summary>
    /// Media information shown as properties with text values.
    /// </summary>
    public interface IMetadata
    {
        IEnumerable<Property> Properties { get; }
        string GetProperty(Property property);
    }
}
