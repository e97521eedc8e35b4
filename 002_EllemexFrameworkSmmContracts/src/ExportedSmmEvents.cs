using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Ellemex.Framework.SmmContracts
{
    /// <summary>
    /// The eventhandler of shared data exported to COM.
    /// </summary>
    /// <param name="sender">Event sender.</param>
    /// <param name="eventArguments">Event arguments.</param>
    [SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances", Justification="Event is exported to COM")]
    public delegate void SharedDataChangedEventHandler(object sender, EventArgs eventArguments);

    /// <summary>
    /// Defines global message id.
    /// </summary>
    [ComVisible(true)]
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification = "These are only partly flags.")]
    [Guid("377131FE-70D6-4146-8B21-F374353983D2")]
    public enum SimpleIpcMessage
    {
        /// <summary>
        /// Most codes are plain values, while 1024 and above are single bits. Keep these ranges
        /// apart when adding codes.
        /// </summary>
        None = 0,

        Active = 1,

        GlobalMetadataChanged = 2,

        ObjectIdChanged = 3,

        MediaLibraryChanged = 4,

        /// <summary>
        /// The value 5 is not assigned.
        /// </summary>
        Ping = 6,

        Pingback = 7,

        LogOn = 8,

        LogOff = 9,

        TagsChanged = 10,

        PreGlobalMetadataChanged = 11,

        InternalMediaLibrarySaving = 12,

        InternalMediaLibrarySaved = 13,

        MediaLibrarySmmSyncing = 14,

        MediaLibrarySmmSynced = 15,

        MediaLibrarySmmSyncContinuing = 16,

        /// <summary>
        /// This is named as a message that is never sent, so 17 should not be reused for a real
        /// message.
        /// </summary>
        NeverSent = 17,

        KwikBlockThumbnailExtraction = 18,

        ThumbnailChanged = 19,

        ThumbnailDatabaseCorrupted = 20,

        // Indicate waiting between messages
        Waiting = 240,

        // Used for debugging
        Debug1 = 241,
        // Used for debugging
        Debug2 = 242,
        // Used for debugging
        Debug3 = 243,

        // Only valid when PushInformationToShell is press, notify when shared data store is changed
        SharedDataStoreChanged = 256,
        /// <summary>
        /// Each code here equals 256 plus the matching SharedObjectId, so 257 is RecentFilesList,
        /// which is 1. A new shared object needs its code at 256 plus its id.
        /// </summary>
        SharedDataStoreRecentFilesChanged = 257,
        SharedDataStoreIndexedFolderSettingsConsumerChanged = 258,
        SharedDataStoreIndexedFolderSettingsAdvancedHobbyistChanged = 259,
        /// <summary>
        /// The value 260 is 256 plus TestObject1, which is 4.
        /// </summary>
        SharedDataStoreTestObject1Changed = 260,
        SharedDataStoreTestObject2Changed = 261,

        /// <summary>
        /// The value 262 is 256 plus IndexedFolderSettingsN11Common, which is 6.
        /// </summary>
        SharedDataStoreIndexedFolderSettingsN11CommonChanged = 262,

        /// <summary>
        /// The value 263 is 256 plus SharedIndexedFolderSettings, which is 7.
        /// </summary>
        SharedSettingsIndexedFolderChanged = 263,

        /// <summary>
        /// The metadata store's change index moved on.
        /// </summary>
        IndexChanged = 21,

        /// <summary>
        /// From 1024 on, each value is a single bit, 0x400, 0x800, 0x4000 and 0x8000, so these can
        /// be tested as flags.
        /// </summary>
        TaskProcessChunk = 1024,

        TaskCompleted = 2048,

        Atom = 16384,

        Echo = 32768
    }
}
