/*
 * Pairs a reflected method with the BasicMetadataIdentifierAttribute found on it; the constructor
 * sets both, and the private setters keep them fixed afterwards.
 */
using System.Reflection;

namespace Ellemex.Framework.GlobalMetadataProvider
{
    /// <summary>
    /// A data receiver's method with its metadata attribute.
    /// </summary>
    internal class MethodInvocationInfo
    {
        public MethodInvocationInfo(MethodInfo methodInfo, BasicMetadataIdentifierAttribute attribute)
        {
            MethodInfo = methodInfo;
            Attribute = attribute;
        }

        public MethodInfo MethodInfo { get; private set; }

        public BasicMetadataIdentifierAttribute Attribute { get; private set; }
    }
}
