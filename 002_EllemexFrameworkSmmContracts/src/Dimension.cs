/*
 * Defines a COM-visible value holding an integer width and height, with a text form for display.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
    [ComVisible(true), Guid("55B4D809-E3DA-4285-9BAC-DB9B1637F0EB")]
    public struct Dimension
    {
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Type is exported to COM")]
        public Int32 Width;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Type is exported to COM")]
        public Int32 Height;

        public override string ToString()
        {
            // Invariant culture keeps the digits free of locale formatting, so Width 640 and
            // Height 480 give "W:640 H:480".
            return "W:" + Width.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                " H:" + Height.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
