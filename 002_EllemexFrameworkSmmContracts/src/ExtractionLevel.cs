using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
    /// <summary>
    /// Enumeration for defining how thourough metadata will be extracted.
    /// </summary>
    [ComVisible(true), Guid("B391C5E9-A74B-454B-A49E-EE69F5A9E3B8")]
    public enum ExtractionLevel
    {
        /// <summary>
        /// Meaning that only data easily available or cheap to acquire will be extracted.
        /// </summary>
        Fast = 0, 

        /// <summary>
        /// More data will be extracted in this mode.
        /// </summary>
        Normal, 

        /// <summary>
        /// Most thorough mode, all data exposed in the SMM Contract will typically be extracted if available.
        /// </summary>
        Thorough, 

        /// <summary>
        /// Thorough extraction plus the data of the file's streams.
        /// </summary>
        Extended
    }
}
