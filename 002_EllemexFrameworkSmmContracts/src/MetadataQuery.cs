/*
 * Pairs a media object ID with a file change date, optionally copied from an IMetadataQuery.
 */
using System;
using Ellemex.Framework.SmmContracts.Com;

namespace Ellemex.Framework.SmmContracts
{
    public class MetadataQuery
    {
        public MetadataQuery()
        {
        }

        public MetadataQuery(IMetadataQuery comQuery)
        {
            if (comQuery == null)
            {
                throw new ArgumentNullException("comQuery");
            }

            // The as cast leaves ObjectId null, without throwing, when the given ID is not a
            // MediaObjectId.
            ObjectId = comQuery.ObjectId as MediaObjectId;
            FileChangeDate = comQuery.FileChangeDate;
        }

        public MediaObjectId ObjectId { get; set; }
        public DateTime FileChangeDate { get; set; }
    }
}
