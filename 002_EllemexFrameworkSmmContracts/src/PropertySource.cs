using System;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
    /// <summary>
    /// Defines the source of the property.
    /// </summary>
    [ComVisible(true)]
    [Guid("ACC27589-3499-4A1A-9EB4-6D6C735E8205")]
    public enum PropertySource
    {
        /// <summary>
        /// No explicit values are given, so the members count up from zero. Inserting a member
        /// shifts every later value seen through COM.
        /// </summary>
        ExtractedFromFile,
        Independent,
        Unknown,
        Application,
        Gmdp
    };
}
