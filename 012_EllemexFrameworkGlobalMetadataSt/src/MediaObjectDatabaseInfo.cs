using System;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.GlobalMetadataStore
{
    /// <summary>
    /// The database state of a media object record.
    /// </summary>
    [Serializable]
    public class MediaObjectDatabaseInfo : IMediaObjectDatabaseInfo
    {
        public bool IsDeleted { get; internal set; }

        public long LastChangeIndex { get; internal set; }

        public bool IsLimitedByLicense { get; set; }
    }
}
