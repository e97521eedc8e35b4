using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ellemex.Framework.SmmContracts.Com;

namespace Ellemex.Framework.SmmContracts
{
    /// <summary>
    /// Provider-level metadata API. Members marked SmmNoComMethod are available to .NET callers
    /// only.
    /// </summary>
    public interface IGlobalMetadataProvider
    {
        /// <summary>
        /// Gets metadata for one path. The default mode is Immediate, which extracts at once when
        /// no stored entry matches.
        /// </summary>
        IObjectMetadata GetMetadata(
            IMediaPath mediaPath,
            IEnumerable<IPropertyKey> keySet,
            DateTime lastChangeTime,
            GmdsUpdate mode = GmdsUpdate.Immediate);

        /// <summary>
        /// Batch form of GetMetadata. The path and time sequences are matched to each other by
        /// position.
        /// </summary>
        [SmmNoComMethod]
        IEnumerable<IObjectMetadata> GetManyMetadata(
            IEnumerable<IMediaPath> mediaPaths,
            IEnumerable<IPropertyKey> keySet,
            IEnumerable<DateTime> lastChangeTimes,
            GmdsUpdate mode);

        /// <summary>
        /// Offline overload taking a path. The MediaObjectId overload below is used when only the
        /// id is known.
        /// </summary>
        IObjectMetadata GetMetadataForOfflineFile(IMediaPath mediaPath, IEnumerable<IPropertyKey> keySet);

        /// <summary>
        /// Gets the metadata for file that is currently disconnected (for example a file on a USB disk, that has no
        /// drive mounted).
        /// </summary>
        /// <param name="objectId">A media object ID for a file on an offline drive.</param>
        /// <param name="keySet">Specifies the keys that the caller is interested in getting data for. This parameter may
        /// be null or empty, which is understood as if the client requested all properties.</param>
        /// <returns>Returns all metadata for files referred to by the media object ID, if the media object ID exists
        /// in GMDS, and null otherwise.</returns>
        IObjectMetadata GetMetadataForOfflineFile(MediaObjectId objectId, IEnumerable<IPropertyKey> keySet);

        /// <summary>
        /// Takes an untyped receiver object. GetRequiredMetadata and AssignMetadata work with the
        /// same receiver type.
        /// </summary>
        [SmmNoComMethod]
        IObjectMetadata AdvancedGetMetadata(IMediaPath mediaPath,
            object dataReceiver,
            DateTime lastChangeTime,
            GmdsUpdate mode = GmdsUpdate.Immediate);

        /// <summary>
        /// Returns the keys a receiver type needs, so they can be fetched before AssignMetadata is
        /// called.
        /// </summary>
        [SmmNoComMethod]
        IEnumerable<IPropertyKey> GetRequiredMetadata(Type typeOfDataReceiver);

        /// <summary>
        /// Copies the fetched metadata into the receiver object.
        /// </summary>
        [SmmNoComMethod]
        void AssignMetadata(IObjectMetadata objectMetadata, object dataReceiver);

        /// <summary>
        ///  This functions makes sure the object is registered as a metadata adder in GMDS and will be called when new metadata need to be extracted.
        /// </summary>
        /// <param name="adder">An object that will be called when new metadata need to be added.</param>
        [SmmNoComMethod]
        void AddAdder(IMetadataAdder adder);

        /// <summary>
        /// Make GMDS schedule an update of meta data for media files that require an update, but where an update has been
        /// deferred in order to respect the throttle parameters.
        /// </summary>
        void ForceGmdsUpdate();

        /// <summary>
        /// Gets a list of indexes that can be passed to GetMovedMediaFiles and GetChangedObjectMetadata.
        /// </summary>
        /// <returns>A list of indexes.</returns>
        [SmmNoComMethod]
        IEnumerable<long> GetChangeIndexes();

        /// <summary>
        /// Clears the internal index list that previously was supplied by a call to GetChangeIndexes.
        /// </summary>
        [SmmNoComMethod]
        void ClearChangeIndexes();

        /// <summary>
        /// Returns the change index of this store. Use it with GetChangedMetadata to see the
        /// change.
        /// </summary>
        long StoreMetadata(IMediaPath mediaPath, IPropertyContainer propertiesToStore, DateTime lastChangeTime);

        /// <summary>
        /// This is extended version of IGlobalMetadataProvider::StoreMetadata that allows us to specify the flags that customize the behaviour of
        /// the storing operation (stored both in media db and file system).
        /// </summary>
        /// <param name="mediaObjectId">media object id for which the meta data should be stored.</param>
        /// <param name="propertiesToStore">The properties that should be belongs to mediaPath.</param>
        /// <param name="lastChangeTime">The time at which the meta data was last updated.</param>
        /// <param name="flags">collection of flags that define how the provider should behave</param>
        /// <returns>index signifying the change in global.mediastore.component</returns>
        [System.Runtime.InteropServices.ComVisible(false)]
        long StoreMetadata(MediaObjectId mediaObjectId, IPropertyContainer propertiesToStore, DateTime lastChangeTime, GmdpStoreOptions flags);

        /// <summary>
        /// Store new/update old meta data associated with media file that is currently not accessible.
        /// </summary>
        /// <example>
        /// For example a file on an USB key, where the USB key is not plugged into the computer.
        /// </example>
        /// <param name="mediaObjectId">The object ID of the media file whose meta data shall be stored.</param>
        /// <param name="propertiesToStore">Container with properties that should be stored.</param>
        /// <returns>Index signifying the change in GMDS.</returns>
        long StoreMetadataForOfflineFile(MediaObjectId mediaObjectId, IPropertyContainer propertiesToStore);

        /// <summary>
        /// Convert meta data that has been stored for a media file to be associated with another file instead.
        /// This function is used by USB plug-n-play functionality.
        /// </summary>
        /// <param name="oldPath">The path to the meta data that shall be associated with the new path.</param>
        /// <param name="newPath">The (new) path to the media file for which the meta data shall exist.</param>
        /// <returns>Index signifying the change in GMDS.</returns>
        long Rename(IMediaPath oldPath, IMediaPath newPath);

        /// <summary>
        /// Convert meta data that has been stored for a media file to be associated with another file instead
        /// Typically called by the CMediaLibrary when USB plug-n-play functionality is needed after the file has already been moved (see Rename(...)).
        /// </summary>
        /// <param name="oldPath">The path to the meta data that shall be associated with the new path.</param>
        /// <param name="newPath">The (new) path to the media file for which the meta data shall exist.</param>
        /// <returns>Index signifying the change in GMDS.</returns>
        long Move(IMediaPath oldPath, IMediaPath newPath);

        /// <summary>
        /// Delete a media file registered in the GMDS.
        /// </summary>
        /// <param name="mediaPath">The path to the media file.</param>
        /// <returns>Index signifying the change in GMDS.</returns>
        long Delete(IMediaPath mediaPath);

        /// <summary>
        /// Delete a list of media files registered in the GMDS.
        /// </summary>
        /// <param name="mediaPaths">mediaPaths List of media file paths representing the files to be removed.</param>
        /// <returns>Index signifying the change in GMDS.</returns>
        IEnumerable<long> DeleteRange(IEnumerable<IMediaPath> mediaPaths);

        /// <summary>
        /// Notifies the GMDS that a volume has been removed and should be removed from the database.
        /// </summary>
        /// <param name="pathVolume">Path to volume as last seen when it was mounted (and if it was online).</param>
        /// <param name="mediaObjectIds">A list of media object IDs that are associated with the volume.</param>
        void DeleteVolume(IMediaPath pathVolume, IEnumerable<MediaObjectId> mediaObjectIds);

        /// <summary>
        /// This function checks if there is a new license for Media Source Service.
        /// </summary>
        /// <returns>returns true if there is a new license and all Media Streaming Services need to be restarted.</returns>
        bool LicenseHasChanged();

        /// <summary>
        /// A value that if to store of keep and passed in GetChangedMetadata(), gives a client the ability to detected changed meta data.
        /// </summary>
        long LastChangeMetadataIndex { get; }

        /// <summary>
        /// Retrieve metadata that has changed since the last index we queried look at.
        /// </summary>
        /// <param name="start">the index to start looking from.</param>
        /// <param name="end"> The last index to look at.</param>
        /// <param name="keySet">describes the metadata to get from changed metadata list.</param>
        /// <param name="parameters">passed in to enable different modes of operation, for example sorting and paging.</param>
        /// <returns>Changes from the specified index or less.</returns>
        IEnumerable<KeyValuePair<Object, IObjectMetadata>> GetChangedMetadata(long start, long end, IEnumerable<IPropertyKey> keySet, IEnumerable<IMetadataParameter> parameters);

        /// <summary>
        /// Gets the media object IDs for sources for which meta data has been changed during a given interval. This function
        /// gives the caller the change to know for which media object IDs it should look up the meta data via other means.
        /// </summary>
        /// <param name="start">A "media change" start index.</param>
        /// <param name="end">A "media change" end index.</param>
        /// <returns>A collection of media objects for which meta data were changed between index "start" and "end".</returns>
        IEnumerable<MediaObjectId> GetChangedObjectIds(long start, long end);

        /// <summary>
        /// Get the files that has changed between the indexes specified.
        /// </summary>
        /// <param name="start">The first change index to be handled.</param>
        /// <param name="end">The last change index to be handled</param>
        /// <param name="parameters">passed in to enable different modes of operation, for example sorting and paging.</param>
        /// <returns>A value of type IMovedFileInfo.</returns>
        IEnumerable<IMovedFileInfo> GetMovedMediaFiles(long start, long end, IEnumerable<IMetadataParameter> parameters);

        /// <summary>
        /// A value that if to store of keep and passed in GetMovedMediaFiles(), gives a client the ability to detected changed files.
        /// </summary>
        long LastChangePathMapperIndex { get; }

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
        /// Store a batch of metadata containers at once in GMDS.
        /// </summary>
        /// <param name="metadataContainer">Dictionary list of metadata containers to be stored.</param>
        /// <param name="storeOptions">Additional option to be applied when storing the container, for example to keep the original file modified date.</param>
        /// <returns>The change indexes.</returns>
        [SmmNoComMethod]
        IEnumerable<long> StoreMetadataBatch(IDictionary<MediaObjectId, Tuple<IPropertyContainer, DateTime>> metadataContainer, GmdpStoreOptions storeOptions);

        /// <summary>
        /// Id-based batch read. The lastChangeTimes entries follow the order of mediaObjectIds.
        /// </summary>
        [SmmNoComMethod]
        IEnumerable<IObjectMetadata> GetManyMetadata(
            IEnumerable<MediaObjectId> mediaObjectIds,
            IEnumerable<IPropertyKey> keySet,
            IEnumerable<DateTime> lastChangeTimes);

        /// <summary>
        /// Deletes a number of metadata properties (keys) for a specific object.
        /// </summary>
        /// <param name="mediaObjectId">MediaObjectId of the object.</param>
        /// <param name="propertiesToDelete">The properties (keys) that should be deleted.</param>
        /// <param name="lastChangeTime">The time at which the meta data was last updated.</param>
        /// <param name="options">Additional option to be applied when storing the container, for example to keep the original file modified date.</param>
        /// <returns>Index signifying the change in GMDS.</returns>
        long DeleteMetadataProperties(MediaObjectId mediaObjectId, IEnumerable<IPropertyKey> propertiesToDelete, DateTime lastChangeTime, GmdpStoreOptions options);
    }
}
