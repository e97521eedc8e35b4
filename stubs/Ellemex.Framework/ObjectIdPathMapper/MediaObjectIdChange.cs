// Stand-in for the path mapper's id change record: the old and new object id of a renamed or moved file.
using System;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.ObjectIdPathMapper
{
    public class MediaObjectIdChange : IMediaObjectIdChange
    {
        public MediaObjectId OldValue { get; set; }

        public MediaObjectId NewValue { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
