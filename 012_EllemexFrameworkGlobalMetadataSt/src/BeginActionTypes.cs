/*
 * Bit flags choosing which steps BeginActions starts; members combine with bitwise OR.
 */
using System;

namespace Ellemex.Framework.GlobalMetadataStore
{
    [Flags]
    enum BeginActionTypes
    {
        /// <summary>
        /// The last two names are aliases for existing bits, not new steps.
        /// </summary>
        None = 0, StartTransaction = 1, BroadcastChanges = 2, AddListener = 4, CommitResult = 8, All = StartTransaction | BroadcastChanges | AddListener | CommitResult, CatchUpdateObject = AddListener, InformOthers = BroadcastChanges
    }
}
