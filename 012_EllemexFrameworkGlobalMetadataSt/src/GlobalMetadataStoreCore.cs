/*
 * Keeps the metadata of media objects in a SQLite database through an SQLiteAdapter, and stores
 * per-property data files in a GmdsFiles folder next to the database. Each public method checks
 * its arguments and builds its input outside the database action: a PropertyKeyFilter for reads,
 * or DBMetadata records made by ToRecord for writes. It then passes a lambda to Run, which opens
 * one connector with the read, write or configuration action set and commits when the lambda
 * returns. Read turns a stored DBMetadata back into ObjectMetadata, and writes copy the resulting
 * change index into the caller's metadata. Writers handed out by GetGmdsWriter are kept in a
 * locked list and disposed before the adapter in Dispose. The explicit COM members convert untyped
 * collections and forward to the typed methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmBasics.Query.Filters;
using Ellemex.Framework.SmmContracts;
using ComGlobalMetadataStore = Ellemex.Framework.SmmContracts.Com.IGlobalMetadataStore;

namespace Ellemex.Framework.GlobalMetadataStore
{
    /// <summary>
    /// The global metadata store: the metadata of media objects in the SQLite database. Every
    /// write is one scoped database action that commits when it succeeded and rolls back when it
    /// failed; a committed change is broadcast as <see cref="SimpleIpcMessage.IndexChanged"/>.
    /// </summary>
    [Export(typeof(IGlobalMetadataStore))]
    public class GlobalMetadataStoreCore : IGlobalMetadataStore, ComGlobalMetadataStore
    {
        /// <summary>
        /// The folder id of Ellemex Connect file ids (MediaObjectIdType.EllemexConnectFileId).
        /// </summary>
        private const long EllemexConnectFolderId = -7;
        /// <summary>
        /// The configuration key under which Identifier keeps its GUID as text.
        /// </summary>
        private const string IdentifierKey = "GmdsIdentifier";

        /// <summary>
        /// Reads start no transaction. Writes add a transaction and InformOthers, and configuration
        /// writes take the transaction alone, so they inform no one.
        /// </summary>
        private const BeginActionTypes ReadActions = BeginActionTypes.None;
        private const BeginActionTypes WriteActions = BeginActionTypes.StartTransaction | BeginActionTypes.CatchUpdateObject | BeginActionTypes.InformOthers;
        private const BeginActionTypes ConfigurationActions = BeginActionTypes.StartTransaction;

        /// <summary>
        /// Owned by this store and disposed last in Dispose.
        /// </summary>
        private readonly SQLiteAdapter adapter;
        private readonly string storageDirectory;
        /// <summary>
        /// Guarded by a lock on the list itself, so an add in GetGmdsWriter cannot interleave with
        /// the snapshot taken in Dispose.
        /// </summary>
        private readonly List<GmdsWriter> writers = new List<GmdsWriter>();

        [ImportingConstructor]
        public GlobalMetadataStoreCore(ISimpleIpc messenger, [Import(SmmConfiguration.GmdsDatabasePath)] string databasePath)
        {
            adapter = new SQLiteAdapter(databasePath, messenger);
            // GetFullPath comes first because a bare relative file name would give an empty
            // directory. Example: a database at data\gmds.db gives data\GmdsFiles under the
            // current folder.
            storageDirectory = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(databasePath)), "GmdsFiles");
        }

        #region reading

        /// <summary>
        /// The stored record with the values of the keys asked for (all keys for a null key set),
        /// or null when the store does not know the object. The record carries the file time it
        /// belongs to; the caller compares it with the file change time.
        /// </summary>
        public IObjectMetadata GetMetadata(MediaObjectId objectId, DateTime fileChangeTime, IEnumerable<IPropertyKey> keySet)
        {
            if (objectId == null) throw new ArgumentNullException("objectId");
            var filter = new PropertyKeyFilter(keySet);
            return Run(ReadActions, "GetMetadata", c => Read(c, objectId, filter));
        }

        public IObjectMetadata GetMetadataForOfflineFile(MediaObjectId objectId, IEnumerable<IPropertyKey> keySet)
        {
            return GetMetadata(objectId, DateTime.MinValue, keySet);
        }

        /// <summary>
        /// Holds an entry for every queried object; the entry is null when the store does not know
        /// the object.
        /// </summary>
        public IDictionary<MediaObjectId, IObjectMetadata> GetMetadataForRange(IEnumerable<MetadataQuery> queryInfos, IEnumerable<IPropertyKey> keySet)
        {
            if (queryInfos == null) throw new ArgumentNullException("queryInfos");
            var filter = new PropertyKeyFilter(keySet);
            // All queries are read in one action, so together they see one database state.
            return Run(ReadActions, "GetMetadataForRange", c =>
                {
                    var result = new Dictionary<MediaObjectId, IObjectMetadata>();
                    foreach (MetadataQuery query in queryInfos)
                    {
                        // The indexer is used, not Add, so a repeated object id overwrites its
                        // entry instead of throwing.
                        result[query.ObjectId] = Read(c, query.ObjectId, filter);
                    }
                    return result;
                });
        }

        public IEnumerable<IPropertyKey> GetKeys(MediaObjectId objectId)
        {
            IObjectMetadata md = GetMetadata(objectId, DateTime.MinValue, null);
            // Only the keys of the general container are returned, not those of the streams; an
            // unknown object gives an empty array.
            return md == null ? new IPropertyKey[0] : md.GeneralMetadata.PropertyList;
        }

        public long LastChangeIndex
        {
            get { return Run(ReadActions, "LastChangeIndex", c => adapter.GetLastChangeIndex(c)); }
        }

        /// <summary>
        /// The objects changed after change index start up to and including end.
        /// </summary>
        public IEnumerable<MediaObjectId> GetChangedObjectIds(long start, long end)
        {
            // ToList runs inside the lambda so the rows are read before the connector is disposed;
            // a lazy sequence would be enumerated after Run had returned.
            return Run(ReadActions, "GetChangedObjectIds", c => adapter.GetMetadataIdsBetween(c, start, end).ToList())
                .Select(id => new MediaObjectId(id)).ToList();
        }

        public IObjectMetadata CreateEmptyObjectMetadata()
        {
            return new ObjectMetadata();
        }

        public IMediaObjectId CreateEllemexConnectMediaObjectId(string ellemexConnectFileId)
        {
            // Every Ellemex Connect id shares this fixed folder part, with the file id string as
            // the second part.
            return new MediaObjectId(EllemexConnectFolderId, ellemexConnectFileId);
        }

        #endregion

        #region writing

        /// <summary>
        /// Writes the metadata over the stored values and returns the change index.
        /// </summary>
        public long Store(MediaObjectId objectId, IObjectMetadata metadata)
        {
            if (objectId == null) throw new ArgumentNullException("objectId");
            if (metadata == null) throw new ArgumentNullException("metadata");

            // The record is built before Run, so a conversion error throws before any transaction
            // is opened.
            DBMetadata record = ToRecord(objectId, metadata);
            long changeIndex = Run(WriteActions, "Store", c => adapter.StoreMetadata(c, record.ObjectId, record));
            // This runs only after the commit. It sets the caller's metadata to the new change
            // index and not deleted, when its DatabaseInfo is a MediaObjectDatabaseInfo.
            SetDatabaseInfo(metadata, changeIndex, false);
            return changeIndex;
        }

        /// <summary>
        /// Writes all metadata in one action: all of them are stored, or none.
        /// </summary>
        public IEnumerable<long> StoreRange(IDictionary<MediaObjectId, IObjectMetadata> objectMetadataSet)
        {
            if (objectMetadataSet == null) throw new ArgumentNullException("objectMetadataSet");

            List<long> changeIndexes = Run(WriteActions, "StoreRange", c =>
                {
                    var indexes = new List<long>();
                    foreach (KeyValuePair<MediaObjectId, IObjectMetadata> pair in objectMetadataSet)
                    {
                        DBMetadata record = ToRecord(pair.Key, pair.Value);
                        indexes.Add(adapter.StoreMetadata(c, record.ObjectId, record));
                    }
                    return indexes;
                });

            // The change indexes are matched to the metadata by position. This relies on Values
            // enumerating in the same order as the pairs did inside the lambda; for example, three
            // entries give indexes [a, b, c] for the first, second and third values.
            int i = 0;
            foreach (IObjectMetadata metadata in objectMetadataSet.Values)
            {
                SetDatabaseInfo(metadata, changeIndexes[i++], false);
            }

            return changeIndexes;
        }

        /// <summary>
        /// Removes the properties the metadata holds and takes over its tried keys.
        /// </summary>
        public long DeleteMetadata(MediaObjectId objectId, IObjectMetadata metadata)
        {
            if (objectId == null) throw new ArgumentNullException("objectId");
            if (metadata == null) throw new ArgumentNullException("metadata");

            DBMetadata record = ToRecord(objectId, metadata);
            // The record lists the properties to remove and the tried keys to take over; its other
            // fields are whatever ToRecord copied.
            return Run(WriteActions, "DeleteMetadata", c => adapter.DeleteMetadata(c, record.ObjectId, record));
        }

        /// <summary>
        /// Marks the object as deleted and drops its values; -1 when the store does not know it.
        /// </summary>
        public long Delete(MediaObjectId objectId)
        {
            if (objectId == null) throw new ArgumentNullException("objectId");
            return Run(WriteActions, "Delete", c => DeleteObject(c, objectId));
        }

        public IEnumerable<long> DeleteRange(IEnumerable<MediaObjectId> objectIds)
        {
            if (objectIds == null) throw new ArgumentNullException("objectIds");
            // ToList makes each delete run inside the action. The results follow the input order,
            // with -1 for each unknown id.
            return Run(WriteActions, "DeleteRange", c => objectIds.Select(id => DeleteObject(c, id)).ToList());
        }

        /// <summary>
        /// Moves the record of the old object id to the new one (a rename or move of the file);
        /// -1 when the store does not know the old id.
        /// </summary>
        public long ApplyChange(MediaObjectId oldObjectId, MediaObjectId newObjectId)
        {
            if (oldObjectId == null) throw new ArgumentNullException("oldObjectId");
            if (newObjectId == null) throw new ArgumentNullException("newObjectId");
            return Run(WriteActions, "ApplyChange", c => MoveObject(c, oldObjectId, newObjectId));
        }

        public IEnumerable<long> ApplyChanges(IEnumerable<IMediaObjectIdChange> changeSet)
        {
            if (changeSet == null) throw new ArgumentNullException("changeSet");
            // The results are forced inside the action as in DeleteRange; each entry is the change
            // index after that move, or -1.
            return Run(WriteActions, "ApplyChanges", c => changeSet.Select(change => MoveObject(c, change.OldValue, change.NewValue)).ToList());
        }

        public void DeleteMediaObjects(IEnumerable<MediaObjectId> mediaObjectIds, bool isOnlyAddingMark)
        {
            if (mediaObjectIds == null) throw new ArgumentNullException("mediaObjectIds");
            // The ids are turned into strings before the action. The lambda returns 0 only because
            // Run needs a result.
            List<string> ids = mediaObjectIds.Select(id => id.ToString()).ToList();
            Run(WriteActions, "DeleteMediaObjects", c =>
                {
                    adapter.DeleteMediaObjects(c, ids, isOnlyAddingMark);
                    return 0;
                });
        }

        public IEnumerable<MediaObjectId> GetMediaObjectIdsNeedToBeDeleted(int maxCount)
        {
            return Run(ReadActions, "GetMediaObjectIdsNeedToBeDeleted", c => adapter.GetObjectIdsMarkingAsDeleted(c, maxCount).ToList())
                .Select(id => new MediaObjectId(id)).ToList();
        }

        public IGlobalMetadataStoreWriter GetGmdsWriter(int threshold = 600)
        {
            // The writer is registered so that Dispose can dispose it even if the caller never
            // does.
            var writer = new GmdsWriter(this, threshold);
            lock (writers)
            {
                writers.Add(writer);
            }
            return writer;
        }

        #endregion

        #region files of properties

        /// <summary>
        /// The file in the store's folder that holds the property's data for the object.
        /// </summary>
        public IMediaPath GetStorageFile(MediaObjectId mediaObjectId, IPropertyKey propertyKey)
        {
            if (mediaObjectId == null) throw new ArgumentNullException("mediaObjectId");
            if (propertyKey == null) throw new ArgumentNullException("propertyKey");

            // The name is the object's LongHash as 16 lowercase hex digits, "_", then the property
            // name. Example: hash 255 and property Thumbnail give 00000000000000ff_Thumbnail; a
            // negative hash prints its two's-complement digits.
            string name = mediaObjectId.LongHash.ToString("x16", CultureInfo.InvariantCulture) + "_" + propertyKey.PropertyName;
            return new MediaPath(Path.Combine(storageDirectory, name), false);
        }

        /// <summary>
        /// Records that the storage file of the property was written for the given file time.
        /// </summary>
        public void SetFileChanged(MediaObjectId mediaObjectId, IPropertyKey propertyKey, DateTime fileModificationDate, PropertySource source)
        {
            IObjectMetadata md = CreateEmptyObjectMetadata();
            // The property's value is the storage file's path, in the form FindPathToVolume
            // returns; GetFile reads it back from there.
            md.GeneralMetadata.SetString(propertyKey, GetStorageFile(mediaObjectId, propertyKey).FindPathToVolume());
            md.ExtractionInfo.SetPropertySourceType(propertyKey, source);
            // This file time is what GetFile later compares against.
            md.ExtractionInfo.FileModificationTime = fileModificationDate;
            Store(mediaObjectId, md);
        }

        /// <summary>
        /// The storage file of the property when it was recorded for the given file time (any time
        /// for DateTime.MinValue) and exists; null otherwise.
        /// </summary>
        public IMediaPath GetFile(MediaObjectId mediaObjectId, IPropertyKey propertyKey, DateTime fileModificationDate)
        {
            IObjectMetadata md = GetMetadata(mediaObjectId, fileModificationDate, new[] { propertyKey });
            // A deleted record, or one without the property, yields no file.
            if (md == null || md.DatabaseInfo.IsDeleted || !md.GeneralMetadata.HasProperty(propertyKey))
            {
                return null;
            }

            // Both sides go through ToTicks, so a local time and the UTC time of the same instant
            // match. Example: 12:00 local at UTC+2 equals a stored 10:00 UTC.
            if (fileModificationDate != DateTime.MinValue &&
                ToTicks(md.ExtractionInfo.FileModificationTime) != ToTicks(fileModificationDate))
            {
                return null;
            }

            var file = new MediaPath(md.GeneralMetadata.GetString(propertyKey), false);
            // The stored path is returned only if that file still exists.
            return file.IsExisting() ? file : null;
        }

        #endregion

        #region configuration

        public string Version
        {
            // Read from the adapter directly, without a database action.
            get { return adapter.DatabaseVersion.ToString(); }
        }

        /// <summary>
        /// The identity of this database, made when it is first asked for.
        /// </summary>
        public Guid Identifier
        {
            get
            {
                // The lookup and the store of a new GUID happen in one transaction, so later calls
                // read the stored value rather than making another.
                return Run(ConfigurationActions, "Identifier", c =>
                    {
                        DBConfiguration stored = adapter.GetConfiguration(c, IdentifierKey);
                        if (stored != null)
                        {
                            // The value was written with Guid.ToString, whose form new Guid parses
                            // back.
                            return new Guid(stored.Value);
                        }

                        Guid identifier = Guid.NewGuid();
                        adapter.StoreConfiguration(c, new DBConfiguration { Key = IdentifierKey, Value = identifier.ToString() });
                        return identifier;
                    });
            }
        }

        /// <summary>
        /// The store keeps no licence state of its own, so it never sees a licence change.
        /// </summary>
        public bool LicenseHasChanged()
        {
            return false;
        }

        public string GetConfiguration(string key)
        {
            if (key == null) throw new ArgumentNullException("key");
            DBConfiguration stored = Run(ReadActions, "GetConfiguration", c => adapter.GetConfiguration(c, key));
            // An absent key gives null rather than an exception.
            return stored == null ? null : stored.Value;
        }

        public void SetConfiguration(string key, string value)
        {
            if (key == null) throw new ArgumentNullException("key");
            // Configuration actions start a transaction but do not inform others, so this change
            // is not broadcast.
            Run(ConfigurationActions, "SetConfiguration", c =>
                {
                    adapter.StoreConfiguration(c, new DBConfiguration { Key = key, Value = value });
                    return 0;
                });
        }

        #endregion

        #region scoped actions and records

        /// <summary>
        /// Runs the action in one scoped database action. The action commits only when it returns;
        /// when it throws, the connector rolls back on Dispose.
        /// </summary>
        private T Run<T>(BeginActionTypes actionTypes, string what, Func<IDataStorageConnector, T> action)
        {
            try
            {
                using (IDataStorageConnector connector = adapter.BeginActions(actionTypes))
                {
                    // NeededToCommit is set only after the action returns, and it is set for reads
                    // as well.
                    T result = action(connector);
                    connector.NeededToCommit = true;
                    return result;
                }
            }
            catch (DbException ex)
            {
                // Only database exceptions are passed on to HandleDatabaseException, with messages
                // such as "Store failed". The bare throw rethrows them with their stack trace, and
                // other exceptions pass through unhandled.
                SQLiteAdapter.HandleDatabaseException(what + " failed", ex);
                throw;
            }
        }

        private IObjectMetadata Read(IDataStorageConnector connector, MediaObjectId objectId, PropertyKeyFilter filter)
        {
            var record = new DBMetadata();
            // A false return means the object is unknown, which the callers report as null.
            if (!adapter.GetMetadata(connector, objectId.ToString(), record))
            {
                return null;
            }

            var md = new ObjectMetadata();
            foreach (DBProperty property in record.Properties)
            {
                IPropertyKey key = PropertyKeyFactory.Create(property.Name);
                IPropertyContainer target = md.GeneralMetadata;
                // Rows with stream index -1 fill the general container; other rows pad the stream
                // list up to their index.
                if (property.StreamIndex != DBProperty.GeneralStream)
                {
                    // Padding comes before the filter check, so the stream count follows the
                    // stored rows even for keys the filter drops. Example: a first row with index
                    // 2 and no streams yet appends streams 0, 1 and 2.
                    while (md.StreamCount <= property.StreamIndex)
                    {
                        md.AppendStream(new PropertyContainer());
                    }
                    target = md.GetStreamMetadata(property.StreamIndex);
                }

                if (filter.Accepts(key))
                {
                    // The value is rebuilt from its stored type name and text form, and its source
                    // is restored next to it.
                    target.SetObject(key, PropertyValueSerializer.Read(property.ValueType, property.Value));
                    md.ExtractionInfo.SetPropertySourceType(key, (PropertySource)property.Source);
                }
            }

            // Tried keys are not filtered; all of them are restored.
            foreach (string name in record.TriedKeys)
            {
                md.ExtractionInfo.SetHasPropertyBeenTriedToExtract(PropertyKeyFactory.Create(name));
            }

            // 0 ticks maps back to DateTime.MinValue, and any other value becomes a UTC time,
            // mirroring ToTicks.
            md.ExtractionInfo.FileModificationTime = record.FileModificationTimeTicks == 0
                ? DateTime.MinValue
                : new DateTime(record.FileModificationTimeTicks, DateTimeKind.Utc);
            md.ExtractionInfo.Size = record.Size;
            SetDatabaseInfo(md, record.ChangeIndex, record.IsDeleted);
            return md;
        }

        private static DBMetadata ToRecord(MediaObjectId objectId, IObjectMetadata metadata)
        {
            var record = new DBMetadata
                {
                    ObjectId = objectId.ToString(),
                    FileModificationTimeTicks = ToTicks(metadata.ExtractionInfo.FileModificationTime),
                    Size = metadata.ExtractionInfo.Size
                };

            AddProperties(record, DBProperty.GeneralStream, metadata.GeneralMetadata, metadata.ExtractionInfo);
            // Stream rows get indexes 0 to StreamCount - 1, beside the general rows at -1.
            for (int i = 0; i < metadata.StreamCount; i++)
            {
                AddProperties(record, i, metadata.GetStreamMetadata(i), metadata.ExtractionInfo);
            }

            // Tried keys are copied only from a MediaObjectExtractionInfo; other implementations
            // contribute none.
            var info = metadata.ExtractionInfo as MediaObjectExtractionInfo;
            if (info != null)
            {
                record.TriedKeys.AddRange(info.TriedKeys.Select(k => k.PropertyName));
            }

            return record;
        }

        private static void AddProperties(DBMetadata record, int streamIndex, IPropertyContainer container, IMediaObjectExtractionInfo info)
        {
            foreach (IPropertyKey key in container.PropertyList)
            {
                var property = new DBProperty
                    {
                        StreamIndex = streamIndex,
                        Name = key.PropertyName,
                        Source = (int)info.GetPropertySourceType(key)
                    };
                // The value is split into a type name and a text form, which
                // PropertyValueSerializer.Read turns back into a value.
                PropertyValueSerializer.Write(container.GetGenericObject(key), out property.ValueType, out property.Value);
                record.Properties.Add(property);
            }
        }

        /// <summary>
        /// UTC ticks of a time; 0 for DateTime.MinValue (not known). A time of unspecified kind is
        /// taken as UTC.
        /// </summary>
        private static long ToTicks(DateTime time)
        {
            if (time == DateTime.MinValue)
            {
                return 0;
            }

            // Only a Local time is converted; Utc and Unspecified ticks are kept as they are.
            // Example: 12:00 Local at UTC+2 yields the ticks of 10:00.
            return time.Kind == DateTimeKind.Local ? time.ToUniversalTime().Ticks : time.Ticks;
        }

        private static void SetDatabaseInfo(IObjectMetadata metadata, long changeIndex, bool isDeleted)
        {
            // Metadata of another DatabaseInfo type is left unchanged.
            var info = metadata.DatabaseInfo as MediaObjectDatabaseInfo;
            if (info != null)
            {
                info.LastChangeIndex = changeIndex;
                info.IsDeleted = isDeleted;
            }
        }

        private long DeleteObject(IDataStorageConnector connector, MediaObjectId objectId)
        {
            string id = objectId.ToString();
            var stored = new DBMetadata();
            // The existence check lets an unknown id return -1 without writing anything.
            if (!adapter.GetMetadata(connector, id, stored))
            {
                return -1;
            }

            // The record passed holds only the id and IsDeleted = true, with no properties or
            // tried keys.
            return adapter.DeleteMetadata(connector, id, new DBMetadata { ObjectId = id, IsDeleted = true });
        }

        private long MoveObject(IDataStorageConnector connector, MediaObjectId oldObjectId, MediaObjectId newObjectId)
        {
            string oldId = oldObjectId.ToString();
            string newId = newObjectId.ToString();
            var record = new DBMetadata();
            if (!adapter.GetMetadata(connector, oldId, record))
            {
                return -1;
            }

            // Any record already kept under the new id is removed before the old record is stored
            // there, all within the caller's transaction.
            adapter.DeleteMediaObjects(connector, new[] { newId }, false);
            record.ObjectId = newId;
            adapter.StoreMetadata(connector, newId, record);
            adapter.DeleteMediaObjects(connector, new[] { oldId }, false);
            // The index is read after the old id is removed, so it includes that last step as well
            // as the store.
            return adapter.GetLastChangeIndex(connector);
        }

        #endregion

        #region COM interface

        IObjectMetadata ComGlobalMetadataStore.GetMetadata(MediaObjectId objectId, DateTime fileChangeTime, IEnumerable keySet)
        {
            // Elements of other types are dropped by OfType, and a null key set still means all
            // keys.
            return GetMetadata(objectId, fileChangeTime, keySet == null ? null : keySet.OfType<IPropertyKey>());
        }

        IObjectMetadata ComGlobalMetadataStore.GetMetadataForOfflineFile(MediaObjectId objectId, IEnumerable keySet)
        {
            return GetMetadataForOfflineFile(objectId, keySet == null ? null : keySet.OfType<IPropertyKey>());
        }

        IDictionary ComGlobalMetadataStore.GetMetadataForRange(IEnumerable queryInfos, IEnumerable keySet)
        {
            // A null queryInfos makes OfType throw ArgumentNullException here, before the typed
            // method's own check.
            return (IDictionary)GetMetadataForRange(queryInfos.OfType<MetadataQuery>(), keySet == null ? null : keySet.OfType<IPropertyKey>());
        }

        IEnumerable ComGlobalMetadataStore.GetKeys(MediaObjectId objectId)
        {
            return GetKeys(objectId);
        }

        IEnumerable ComGlobalMetadataStore.GetChangedObjectIds(long start, long end)
        {
            return GetChangedObjectIds(start, end);
        }

        void ComGlobalMetadataStore.StoreRange(IDictionary objectMetadataSet)
        {
            var set = new Dictionary<MediaObjectId, IObjectMetadata>();
            foreach (DictionaryEntry entry in objectMetadataSet)
            {
                // The casts throw on entries of the wrong type, and Add throws on a repeated key,
                // before anything is stored.
                set.Add((MediaObjectId)entry.Key, (IObjectMetadata)entry.Value);
            }
            StoreRange(set);
        }

        IEnumerable ComGlobalMetadataStore.DeleteRange(IEnumerable objectIds)
        {
            // Elements that are not MediaObjectIds are skipped.
            return DeleteRange(objectIds.OfType<MediaObjectId>());
        }

        IEnumerable ComGlobalMetadataStore.ApplyChanges(IEnumerable changeSet)
        {
            // Elements that are not IMediaObjectIdChanges are skipped.
            return ApplyChanges(changeSet.OfType<IMediaObjectIdChange>());
        }

        #endregion

        public void Dispose()
        {
            // The list is copied and cleared under the lock, and the writers are disposed outside
            // it. The adapter is disposed after them, so it is still open while they close.
            GmdsWriter[] open;
            lock (writers)
            {
                open = writers.ToArray();
                writers.Clear();
            }

            foreach (GmdsWriter writer in open)
            {
                writer.Dispose();
            }

            adapter.Dispose();
        }
    }
}
