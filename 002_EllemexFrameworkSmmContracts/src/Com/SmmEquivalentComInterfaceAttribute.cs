/*
 * Declares a parameterless marker attribute that may be placed on any kind of target.
 */
using System;

namespace Ellemex.Framework.SmmContracts.Com
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class SmmEquivalentComInterfaceAttribute : Attribute
    {
        public SmmEquivalentComInterfaceAttribute()
        {
        }
    }
}
