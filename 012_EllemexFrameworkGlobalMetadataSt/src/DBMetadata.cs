using System.Collections.Generic;

namespace Ellemex.Framework.GlobalMetadataStore
{
    /// <summary>
    /// The database record of one media object: its state, the keys tried to extract and its
    /// property rows. A file modification time of 0 ticks means "not known".
    /// </summary>
    class DBMetadata
    {
        internal DBMetadata()
        {
            TriedKeys = new List<string>();
            Properties = new List<DBProperty>();
        }

        internal string ObjectId;
        internal long FileModificationTimeTicks;
        internal long Size;
        internal bool IsDeleted;
        internal bool IsMarkedAsDeleted;
        internal long ChangeIndex;
        internal List<string> TriedKeys { get; private set; }
        internal List<DBProperty> Properties { get; private set; }
    }
}
