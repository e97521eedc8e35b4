/*
 * Declares a data-free marker attribute, placed on several provider and writer interface methods.
 */
using System;

namespace Ellemex.Framework.SmmContracts.Com
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class SmmNoComMethodAttribute : Attribute
    {
        public SmmNoComMethodAttribute()
        {
        }
    }
}
