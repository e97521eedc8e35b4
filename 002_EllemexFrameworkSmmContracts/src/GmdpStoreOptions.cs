/*
 * COM-visible flags for store calls; KeepFileModificationDate and WriteBackToFile are separate
 * bits, so value 3 requests both.
 */
using System;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
    [Flags, ComVisible(true), Guid("52FAE936-37E1-4F38-A65A-C9D1FAC7CED5")]
    public enum GmdpStoreOptions
    {
        None = 0,
        KeepFileModificationDate = 0x00000001,
        WriteBackToFile = 0x00000002,
    }
}
