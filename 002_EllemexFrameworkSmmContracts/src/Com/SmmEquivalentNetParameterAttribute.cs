/*
 * Declares an attribute that records a parameter name together with the .NET type used for it,
 * both fixed at construction.
 */
using System;

namespace Ellemex.Framework.SmmContracts.Com
{
    /// <summary>
    /// AllowMultiple permits several instances on one target.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class SmmEquivalentNetParameterAttribute : Attribute
    {
        public SmmEquivalentNetParameterAttribute(string parameterName, Type typeUsedInNet)
        {
            ParameterName = parameterName;
            TypeUsedInNet = typeUsedInNet;
        }

        public string ParameterName { get; private set; }

        public Type TypeUsedInNet { get; private set; }
    }
}
