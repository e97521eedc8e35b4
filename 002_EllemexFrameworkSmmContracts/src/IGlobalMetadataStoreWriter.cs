using System.Collections.Generic;
using Ellemex.Framework.SmmContracts.Com;

namespace Ellemex.Framework.SmmContracts
{
    /// <summary>
    /// Buffers stores and flushes them on the threshold timer or on ForceUpdate, so Store returns
    /// without waiting for the database.
    /// </summary>
    public interface IGlobalMetadataStoreWriter
    {
        /// <summary>
        /// Stores meta data in GMDS.
        /// </summary>
        /// <param name="objectId">The media object ID that meta data is associated with.</param>
        /// <param name="metadata">The meta data to store/associate with the media object ID.</param>
        void Store(MediaObjectId objectId, IObjectMetadata metadata);

        /// <summary>
        /// Force a meta data update in the writer. This is typically done when an update threshold is specified (it
        /// can be specified in the call to IGlobalMetadataStore.GetGmdsWriter()).
        /// </summary>
        void ForceUpdate();

        /// <summary>
        /// Gets a list of indexes that can be passed to GetMovedMediaFiles and GetChangedObjectMetadata. This function
        /// should normally be used by GMDS clients wanting to be notified about media objects' metadata being changed.
        /// </summary>
        /// <returns>A list of indexes.</returns>
        [SmmNoComMethod]
        IEnumerable<long> GetChangeIndexes();

        /// <summary>
        /// This function clears the internal list of indexes previously returned by GetChangeIndexes.
        /// </summary>
        [SmmNoComMethod]
        void ClearChangeIndexes();
    }
}
