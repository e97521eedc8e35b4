/*
 * Numbers the shared objects. The matching SimpleIpcMessage change code is 256 plus the object's
 * number, so RecentFilesList (1) gives 257 and SharedIndexedFolderSettings (7) gives 263.
 */
using System;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
    /// <summary>
    /// Defines global object id.
    /// </summary>
    [ComVisible(true)]
    [Guid("0F3FB4C7-84AA-42D3-B93C-F446D41824AA")]
    public enum SharedObjectId
    {
        None = 0,

        RecentFilesList = 1,

        IndexedFolderSettingsConsumer = 2,

        IndexedFolderSettingsAdvancedHobbyist = 3,

        // Test objects
        TestObject1 = 4,

        TestObject2 = 5,

        IndexedFolderSettingsN11Common = 6,

        SharedIndexedFolderSettings = 7,
    }
}
