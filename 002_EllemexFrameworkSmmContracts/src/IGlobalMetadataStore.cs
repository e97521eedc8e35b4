using System;
using System.Collections.Generic;

namespace Ellemex.Framework.SmmContracts
{
    /// <summary>
    /// Database-level store. Implementations own native or database resources, so they must be
    /// disposed.
    /// </summary>
    public interface IGlobalMetadataStore : IDisposable
    {
        /// <summary>
        /// Fetch the meta data associated with a source. If the objectID is unknown or the database does not contain data
        /// for the requested keys, null is returned.
        /// </summary>
        /// <param name="objectId">The ID of a source in the variation space. The object ID must have been retrieved/accessed by the
        /// client before, i.e. IGlobalMetadataStore.Store() needs to have been called to successfully to make sure the object
        /// is in the database.</param>
        /// <param name="fileChangeTime">The time the source was last changed. This paramter is essential for e.g. cached
        /// media sources that need download.</param>
        /// <param name="keySet">Specifies the keys that the caller is interested in getting data for. Any keys not within
        /// the subset will not be visible/retrieved from the database. This is important when CPU or transfer bandwidth
        /// is limited.</param>
        /// <returns>An object meta data is returned, if the object exists in the database and has actual values for any of
        /// the specified keys, and NULL is returned otherwise.</returns>
        IObjectMetadata GetMetadata(MediaObjectId objectId, DateTime fileChangeTime, IEnumerable<IPropertyKey> keySet);

        /// <summary>
        /// Gets the metadata for file that is currently disconnected (for example a file on a USB disk, that has no
        /// drive mounted).
        /// </summary>
        /// <param name="objectId">A media object ID for a file on an offline drive.</param>
        /// <param name="keySet">Keys to the metadata the client is requesting.</param>
        /// <returns>Returns the IObjectMetadata for file with media object ID objectId in GMDS if objectId exists,
        /// and null otherwise.</returns>
        IObjectMetadata GetMetadataForOfflineFile(MediaObjectId objectId, IEnumerable<IPropertyKey> keySet);

        /// <summary>
        /// Returns meta data for a collection of objects given a filtering and a list of keys to filter on.
        /// </summary>
        /// <param name="queryInfos">A list of media object IDs together with modification dates, each tuple describing a
        /// predicate to query all entries that match. The predicate is object id and modification time. Object IDs will not
        /// appear in the result set, if, for example, a media object ID is unknown by GMDS, or the underlying media object
        /// ID source (e.g. a corresponding file on a disk drive) changed/was modified since meta data was last written.</param>
        /// <param name="keySet">Specifies the keys that the caller is interested in getting data for. Any keys not within
        /// the subset will not be visible/retrieved from the database. This is important when CPU or transfer bandwidth
        /// is limited.</param>
        /// <returns>A dictionary object that has an MediaObjectId as key and a value implementing
        /// IObjectMetadata as value.</returns>
        IDictionary<MediaObjectId, IObjectMetadata> GetMetadataForRange(
            IEnumerable<MetadataQuery> queryInfos, 
            IEnumerable<IPropertyKey> keySet);

        /// <summary>
        /// Returns a list of keys with which meta data has been stored in GMDS for a specific media file.
        /// </summary>
        /// <param name="objectId">The media object ID of the media file for which the list of stored keys should be retrieved.</param>
        /// <returns>An enumeration of property key instances.</returns>
        IEnumerable<IPropertyKey> GetKeys(MediaObjectId objectId);

        /// <summary>
        /// Last returned change index. The index always grows no lesser than +1 per committed change.
        /// </summary>
        long LastChangeIndex { get; }

        /// <summary>
        /// Returns an source (media object ID) range that had its meta data changed. This function can be used by the 
        /// client to extract objects whose meta data was updated.
        /// </summary>
        /// <param name="start">The change index used as a start marker (not included in the resulting range).</param>
        /// <param name="end">The change index used a end marker (not included in the resulting range).</param>
        /// <returns>An collection with media object IDs that describes which sources have changed between index start and end.
        /// The collection might be empty or null if there were no changes between start and end.</returns>
        IEnumerable<MediaObjectId> GetChangedObjectIds(long start, long end);

        /// <summary>
        /// Create an empty meta data object that can be used as a container for meta data key-value pairs. It can be used to 
        /// store meta data in the underlying meta data store.
        /// </summary>
        /// <returns>IObjectMetadata instance with the type of meta data the global meta data store uses.</returns>
        IObjectMetadata CreateEmptyObjectMetadata();

        /// <summary>
        /// Create a EllemexConnect media object ID.
        /// </summary>
        /// <param name="ellemexConnectFileId">The serialized EllemexConnect file id.</param>
        /// <returns>IMediaObjectId instance with an folder ID of -7L class allocated for the object with the serialized
        /// media object ID as base name.</returns>
        IMediaObjectId CreateEllemexConnectMediaObjectId(String ellemexConnectFileId);

        /// <summary>
        /// Store new pr update existing meta data in global media store. GMDS uses its knowledge about the media file (objectId) to determine if the meta
        /// data should be stored or not by examining modification file of the underlying media.
        /// </summary>
        /// <param name="objectId">The media object ID for which the meta data shall be saved.</param>
        /// <param name="metadata">The meta data to store in the database.</param>
        /// <returns>The index of the last change. This can be used by another client, to extract all meta stored by
        /// this stop operation.</returns>
        long Store(MediaObjectId objectId, IObjectMetadata metadata);

        /// <summary>
        /// Store a batch of new/updated metadata sets at once.
        /// </summary>
        /// <param name="objectMetadataSet">Dictionary list of metadata containers to be stored.</param>
        /// <returns>The index of the last change. This can be used by another client, to extract all meta stored by
        /// this stop operation.</returns>
        IEnumerable<long> StoreRange(IDictionary<MediaObjectId, IObjectMetadata> objectMetadataSet);

        /// <summary>
        /// Delete particular meta data for a given file from global media store.
        /// </summary>
        /// <param name="objectId">The media object to remove.</param>
        /// <param name="metadata">The meta data to delete 
        /// (all keys and values in it are compared and never the file name values are removed).</param>
        /// <returns>The index of the last change. This can be used by another client, to extract all meta stored by
        /// this stop operation.</returns>
        long DeleteMetadata(MediaObjectId objectId, IObjectMetadata metadata);

        /// <summary>
        /// Delete meta data of a given media object ID from global media store.
        /// </summary>
        /// <param name="objectId">The media object to remove.</param>
        long Delete(MediaObjectId objectId);

        /// <summary>
        /// Delete all specified media objects from GMDS.
        /// </summary>
        /// <param name="objectIds">Collection of media object IDs to delete.</param>
        /// <returns>A collection of change indexes.</returns>
        IEnumerable<long> DeleteRange(IEnumerable<MediaObjectId> objectIds);

        /// <summary>
        /// Returns the version of the global media store. The version is a number that can be used by clients of GMDS to determine 
        /// when to throw away the data base and recreate/rebuild it from scratch.
        /// </summary>
        string Version { get; } // e.g. "2.5.0"

        /// <summary>
        /// Returns the GUID of the GMDS object. The UID stays the same during the lifecyle of the object.
        /// </summary>
        Guid Identifier { get; }

        /// <summary>
        /// Apply a change in the object IDs in the underlying GMDS, without re-extracting the data for the new/existing
        /// object ID(s).
        /// </summary>
        /// <param name="oldObjectId">The object ID in GMDS.</param>
        /// <param name="newObjectId">The new object ID to set. This parameter cannot be null.</param>
        /// <returns>A "last change index". It indicates where in the change index range the change occurred.</returns>
        long ApplyChange(MediaObjectId oldObjectId, MediaObjectId newObjectId);

        /// <summary>
        /// Batch apply a collection of media object ID changes (rename, move, removeable media) to an already
        /// extracted data base(s).
        /// </summary>
        /// <param name="changeSet">A change set (in origin to destination pair format), which entries need to be applied.</param>
        /// <returns>A collection of "last change indexes". Indexes could be used to determine where in the change index
        /// range an individual change occurred.</returns>
        IEnumerable<long> ApplyChanges(IEnumerable<IMediaObjectIdChange> changeSet);

        /// <summary>
        /// Returns the path to the file ("storage file") where the binary data associated with an non-inlined property key is stored.
        /// </summary>
        /// <param name="mediaObjectId">The media object ID of the file.</param>
        /// <param name="propertyKey">The (non-inlined) key whose data will be retrieved.</param>
        /// <returns>An IMediaPath instance for the file, or null, if the object ID not is known or the key has not been extracted.</returns>
        IMediaPath GetStorageFile(MediaObjectId mediaObjectId, IPropertyKey propertyKey);

        /// <summary>
        /// Change the recorded modification date for the media file associated with a key.
        /// </summary>
        /// <param name="mediaObjectId">The object ID of the media file.</param>
        /// <param name="propertyKey">The key whose data will be retrieved.</param>
        /// <param name="fileModificationDate">The new modification date to associate with the file.</param>
        /// <param name="source">The source, (e.g. what application caused the change).</param>
        void SetFileChanged(MediaObjectId mediaObjectId, IPropertyKey propertyKey, DateTime fileModificationDate, PropertySource source);

        /// <summary>
        /// Allocate and open a read-only file connected with a property that is non-inlined, i.e. stored as a real file.
        /// </summary>
        /// <param name="mediaObjectId">The ID of the media file.</param>
        /// <param name="propertyKey">Then key whose data will be retrieved.</param>
        /// <param name="fileModificationDate">The file modification date recorded for the (source) file.</param>
        /// <returns>An opened, read-only file, if there was any data and/or the file existed, null otherwise.</returns>
        IMediaPath GetFile(MediaObjectId mediaObjectId, IPropertyKey propertyKey, DateTime fileModificationDate);

        /// <summary>
        /// Creates a new IGlobalMetadataStoreWriter instance that can be used to send updates to GMDS without blocking.
        /// The GMDS is updated periodically determined by the threshold parameter or if GmdsWriter::ForceUpdate method
        /// is called.
        /// </summary>
        /// <param name="threshold">Interval time in ms, for how long the writer collects meta data before
        ///  sending it out to GMDS, unless GmdsWriter::ForceUpdate method has been fired, then it sends immediately.
        /// </param>
        /// <returns>A new IGlobalMetaDataStoreWriter instance.</returns>
        IGlobalMetadataStoreWriter GetGmdsWriter(int threshold = 600);

        /// <summary>
        /// This function checks if there is a new license for Media Source Service.
        /// </summary>
        /// <returns>returns true if there is a new license and all Media Streaming Services need to be restarted.</returns>
        bool LicenseHasChanged();

        /// <summary>
        /// Gets a configuration value associated to a specific key.
        /// </summary>
        /// <param name="key">The key of the configuration value to retrieve.</param>
        /// <returns>The configuration value.</returns>
        string GetConfiguration(string key);

        /// <summary>
        /// Sets (updates) a configuration value.
        /// </summary>
        /// <param name="key">The key of the configuration value to update.</param>
        /// <param name="value">The configuration value.</param>
        void SetConfiguration(string key, string value);

        /// <summary>
        /// Deletes the given media objects from the media database.
        /// </summary>
        /// <param name="mediaObjectIds">The media objects to be deleted from the database.</param>
        /// <param name="isOnlyAddingMark">
        /// A boolean flag to say whether or not to additional mark object info as deleted 
        /// instead of absolutely removing the related data from the media store.
        /// </param>
        void DeleteMediaObjects(IEnumerable<MediaObjectId> mediaObjectIds, bool isOnlyAddingMark);

        /// <summary>
        /// Get the media object IDs of media objects that does not existed anymore, or is marked as deleted.
        /// </summary>
        /// <param name="maxCount">The maximal media object id count that you want to fetch.</param>
        /// <returns>An enumerator contains MediaObjectIds.</returns>
        IEnumerable<MediaObjectId> GetMediaObjectIdsNeedToBeDeleted(int maxCount);
    }
}
