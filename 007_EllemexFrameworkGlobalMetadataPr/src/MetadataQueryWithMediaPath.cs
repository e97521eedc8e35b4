using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.GlobalMetadataProvider
{
    /// <summary>
    /// A metadata query that also knows the media path of the object.
    /// </summary>
    internal class MetadataQueryWithMediaPath : MetadataQuery
    {
        public IMediaPath MediaPath { get; set; }

        /// <summary>
        /// Sets the media path and returns this query.
        /// </summary>
        public MetadataQueryWithMediaPath SetMediaPath(IMediaPath mediaPath)
        {
            MediaPath = mediaPath;
            return this;
        }
    }
}
