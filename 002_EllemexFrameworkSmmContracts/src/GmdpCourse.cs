/*
 * Flags whose Extraction and WriteToDB bits may be combined, giving 3; Nothing is an alias of
 * None.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ellemex.Framework.SmmContracts
{
    [SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
    [Flags]
    public enum GmdpCourse
    {
        None = 0, 
        Extraction = 0x1,
        WriteToDB = 0x2,
        Nothing = None,
    }
}
