/*
 * Pairs a data receiver's property with the BasicMetadataIdentifierAttribute found on it, so the
 * property travels with its keys, source and converters; both are set once, in the constructor.
 */
using System.Reflection;

namespace Ellemex.Framework.GlobalMetadataProvider
{
    /// <summary>
    /// A data receiver's property with its metadata attribute.
    /// </summary>
    internal class PropertyAssignmentInfo
    {
        public PropertyAssignmentInfo(PropertyInfo propertyInfo, BasicMetadataIdentifierAttribute attribute)
        {
            PropertyInfo = propertyInfo;
            Attribute = attribute;
        }

        public PropertyInfo PropertyInfo { get; private set; }

        public BasicMetadataIdentifierAttribute Attribute { get; private set; }
    }
}
