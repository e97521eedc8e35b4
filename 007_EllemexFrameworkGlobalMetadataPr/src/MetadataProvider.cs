/*
 * Serves media-object metadata by combining a persistent global metadata store with on-demand
 * extraction from the files themselves, and also stores, deletes and relocates that metadata. A
 * read maps a media path to a MediaObjectId through the path mapper and fetches the stored record.
 * It then works out which requested keys are still missing and extracts only those through the COM
 * data services and the registered adders, merging the result and handing it to the store directly
 * or through the locally registered writer. A store builds a fresh record per object, optionally
 * writes writable properties into the file first, and marks each property with its source. A
 * reflection layer reads attribute-marked properties and methods of a receiver object, caches them
 * per type under one lock, and fills the receiver from a metadata record, while the explicit COM
 * interface members adapt non-generic collections and forward to the generic members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Ellemex.Framework.Oops;
using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmContracts;
using Ellemex.Framework.Toolkit;
using ComGlobalMetadataProvider = Ellemex.Framework.SmmContracts.Com.IGlobalMetadataProvider;
using IMFMediaObjectMetaDataFactory = NMCoFoundationLib.INMCFMediaObjectMetaDataFactory;
using INMFMediaObjectMetaData = NMCoFoundationLib.INMCFMediaObjectMetaData;
using INMFPropertyContainer = NMCoFoundationLib.INMCFPropertyContainer;
using INMFPropertyValue = NMCoFoundationLib.INMCFPropertyValue;
using INMFPropertyValueBytes = NMCoFoundationLib.INMCFPropertyValueBytes;
using INMFStringEnumerator = NMCoFoundationLib.INMCFStringEnumerator;
using INMFConstStringList = NMCoFoundationLib.INMCFConstStringList;
using INMFPropertyContainer2 = NMCoFoundationLib.INMCFPropertyContainer2;
using NMFMediaObjectMetaDataFactory = NMCoFoundationLib.NMCFMediaObjectMetaDataFactoryClass;
using INMDSGetObjectMetaData2 = NMDataServicesLib.INMDSGetObjectMetaData2;
using INMFPropertyValueTypeRegistry = NMCoFoundationLib.INMCFPropertyValueTypeRegistry;
using INMDSDirEntryBasicInfo = NMDataServicesLib.INMDSDirEntryBasicInfo;
using NMDSInt64 = NMDataServicesLib.NMDSInt64;
using INMDSGetObjectMetaData = NMDataServicesLib.INMDSGetObjectMetaData;
using INMDSSetObjectMetaData2 = NMDataServicesLib.INMDSSetObjectMetaData2;
using PROPERTY_VALUE_TYPE = NMCoFoundationLib.PROPERTY_VALUE_TYPE;
using Ellemex.Framework;


namespace Ellemex.Framework.GlobalMetadataProvider
{
    /// <summary>
    /// Get global metadata
    /// </summary>
    [Export(typeof(IGlobalMetadataProvider))]
    #region MetadataProvider Code Analysis Suppression
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The coupling is a result of DLL and logic interelation. Refactoring wouldnt improve situation.")]
    #endregion
    public partial class MetadataProvider : IGlobalMetadataProvider, ITestGlobalMetadataProvider, ComGlobalMetadataProvider
    {
        #region private fields

        /// <summary>
        /// Persistent metadata records keyed by MediaObjectId; every read and store path ends here,
        /// either directly or through gmdsWriter.
        /// </summary>
        private readonly IGlobalMetadataStore globalMetadataStore;
        /// <summary>
        /// Translates between media paths and MediaObjectIds and keeps its own change indexes for
        /// renames, moves and folder deletions.
        /// </summary>
        private readonly IObjectIdPathMapper pathMapper;

        /// <summary>
        /// Receiver types are scanned for public and non-public instance properties; methods are
        /// found with the default public set of GetMethods instead.
        /// </summary>
        private const BindingFlags propertyBindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Returned where an operation produced no change in the store, such as a folder-only
        /// rename, move or delete, or an empty delete list.
        /// </summary>
        private const long InvalidChangeSet = -1L;

        // List of properties and methods used to retrieve additional metadata
        private List<IMetadataAdder> adders = new List<IMetadataAdder>();

        // Caches
        private object informationCacheLocker = new object();

        /// <summary>
        /// Per receiver type, the properties carrying BasicMetadataIdentifierAttribute; filled once
        /// by GetPropertyInformation and read only under informationCacheLocker.
        /// </summary>
        private Dictionary<Type, IEnumerable<PropertyAssignmentInfo>> propertyInformationCache = new Dictionary<Type, IEnumerable<PropertyAssignmentInfo>>();

        /// <summary>
        /// Per receiver type, the attribute-marked methods found by GetMethodInformation, guarded
        /// by the same lock as the property cache.
        /// </summary>
        private Dictionary<Type, IEnumerable<MethodInvocationInfo>> methodInformationCache = new Dictionary<Type, IEnumerable<MethodInvocationInfo>>();

        /// <summary>
        /// Per receiver type, the distinct set of keys its attributed properties and methods ask
        /// for, built from the two caches above.
        /// </summary>
        private Dictionary<Type, IEnumerable<IPropertyKey>> requiredKeysCache = new Dictionary<Type, IEnumerable<IPropertyKey>>();

        /// <summary>
        /// Keys that RetrieveMetadata requests in addition to the caller's keys, so the file size
        /// can fill ExtractionInfo.Size; they are stripped from the result again when the caller
        /// did not ask for them.
        /// </summary>
        private static IPropertyKey[] myExtraKeys = new IPropertyKey[]
                                                        {
                                                            PropertyKeyFactory.Create(PredefinedPropertyKey.ObjectFileSize),
                                                        };

        /// <summary>
        /// Writer obtained from the store in the constructor; SyncAsync reads and WriteToGmds queue
        /// records through it, and ForceGmdsUpdate and the change-index methods act on it.
        /// </summary>
        private IGlobalMetadataStoreWriter gmdsWriter;
        #endregion




        /// <summary>
        /// Created by MEF through this constructor with both collaborators imported; the store must
        /// not be null, since the writer is requested from it right away.
        /// </summary>
        [ImportingConstructor]
        public MetadataProvider(IGlobalMetadataStore globalMetadataStore, IObjectIdPathMapper pathMapper)
        {
            this.globalMetadataStore = globalMetadataStore;
            this.pathMapper = pathMapper;
            if (globalMetadataStore == null) throw new ArgumentNullException("globalMetadataStore");

            //We need a writer registered to intercept store async requests locally (add to changes list)
            gmdsWriter = globalMetadataStore.GetGmdsWriter(600);

        }

        #region Com interface

        /// <summary>
        /// COM entry point: the non-generic key set is narrowed with OfType, so elements that are
        /// not IPropertyKey are dropped instead of raising an error.
        /// </summary>
        IObjectMetadata ComGlobalMetadataProvider.GetMetadata(IMediaPath mediaPath, IEnumerable keySet, DateTime lastChangeTime, GmdsUpdate mode)
        {
            return ((IGlobalMetadataProvider)this).GetMetadata(mediaPath, keySet.OfType<IPropertyKey>(), lastChangeTime, mode);
        }

        /// <summary>
        /// Each non-generic sequence is filtered with OfType before forwarding; if filtering leaves
        /// paths and times of different lengths, the Zip in GetManyMetadata pairs only up to the
        /// shorter one.
        /// </summary>
        IEnumerable ComGlobalMetadataProvider.GetManyMetadata(IEnumerable mediaPaths, IEnumerable keySet, IEnumerable lastChangeTimes, GmdsUpdate mode)
        {
            return ((IGlobalMetadataProvider)this).GetManyMetadata(mediaPaths.OfType<IMediaPath>(), keySet.OfType<IPropertyKey>(), lastChangeTimes.OfType<DateTime>(), mode);
        }

        /// <summary>
        /// Forwards to the generic overload after filtering the keys to IPropertyKey; no extraction
        /// happens on this path.
        /// </summary>
        IObjectMetadata ComGlobalMetadataProvider.GetMetadataForOfflineFile(IMediaPath mediaPath, IEnumerable keySet)
        {
            return ((IGlobalMetadataProvider)this).GetMetadataForOfflineFile(mediaPath, keySet.OfType<IPropertyKey>());
        }

        #endregion


        /// <summary>
        /// Get metadata for given path and lastChange date. Information not available in gmds is parsed from file.
        /// </summary>
        public IObjectMetadata GetMetadata(IMediaPath mediaPath, IEnumerable<IPropertyKey> keySet, DateTime lastChangeTime, GmdsUpdate mode)
        {
            // The course result is discarded; callers who need to know whether extraction was
            // started use GetMetadataWithCourseInfo instead.
            GmdpCourse course;
            return GetMetadataWithCourseInfo(mediaPath, keySet, lastChangeTime, out course, mode);
        }


        /// <summary>
        /// Rejects a request for both sides of a predefined multi-mapped pair. For example, if
        /// MultiMappedProperties maps key A to key B, a key set holding A and B throws
        /// GlobalMetadataProviderException, while A alone passes. A null key set makes LINQ
        /// Contains throw ArgumentNullException.
        /// </summary>
        private static void CheckUnallowedReading(IEnumerable<IPropertyKey> keySet)
        {
            // When reading two properties at the same time, return an error. This only checks
            // for the predefined special cases, not user defined ones.
            foreach (IPropertyKey key in PropertyKeyFactory.MultiMappedProperties.Keys)
            {
                // Each map entry is checked in one direction only, from key to mapped value, so
                // the pair is caught whichever entry lists it.
                if (keySet.Contains(key) && keySet.Contains(PropertyKeyFactory.MultiMappedProperties[key]))
                {
                    var message = string.Format(
                        CultureInfo.InvariantCulture,
                        "Cannot get both {0} and {1} at the same time.",
                        key,
                        PropertyKeyFactory.MultiMappedProperties[key]);
                    throw new GlobalMetadataProviderException(message);
                }
            }
        }

        /// <summary>
        /// Gets the metadata for one batch of queries.
        /// </summary>
        /// <param name="queryList"></param>
        /// <param name="keySet"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        private IEnumerable<IObjectMetadata> GetManyMetadataOneBatch(IEnumerable<MetadataQueryWithMediaPath> queryList, IEnumerable<IPropertyKey> keySet,
            GmdsUpdate mode)
        {
            // Checked first because both the store range lookup and the loop enumerate queryList.
            if (queryList == null) throw new ArgumentNullException("queryList");

            List<IObjectMetadata> resultList = new List<IObjectMetadata>();

            // One range query fetches the stored records for the whole batch; each entry then goes
            // to GetMetadataInternal, which extracts only what is still missing.
            IDictionary<MediaObjectId, IObjectMetadata> startingDict = this.globalMetadataStore.GetMetadataForRange(queryList, keySet);

            foreach (MetadataQueryWithMediaPath query in queryList)
            {
                GmdpCourse course;
            
                // The indexer requires the store to return an entry for every queried id. No GPS
                // record is passed, so the GPS merge done for single reads does not happen on this
                // path.
                IObjectMetadata md = this.GetMetadataInternal(query.ObjectId, query.MediaPath, startingDict[query.ObjectId], null, keySet,
                                                         query.FileChangeDate, out course, mode);

                resultList.Add(md);                
            }

            return resultList;
        }


        /// <summary>
        /// Gets the metadata of many media paths, handled in batches of 20 objects at one time.
        /// </summary>
        public IEnumerable<IObjectMetadata> GetManyMetadata(
            IEnumerable<IMediaPath> mediaPaths,
            IEnumerable<IPropertyKey> keySet,
            IEnumerable<DateTime> lastChangeTimes,
            GmdsUpdate mode)
        {
            // Both sequences are required; the key set is not checked here, but
            // GetMetadataInternal rejects forbidden key pairs for each object.
            if (mediaPaths == null) throw new ArgumentNullException("mediaPaths");
            if (lastChangeTimes == null) throw new ArgumentNullException("lastChangeTimes");

            // Batch size: for example, 45 paths are handled as batches of 20 and 20 inside the
            // loop and a final batch of 5 after it.
            int RecordsToHandle = 20; 

            List<IObjectMetadata> resultList = new List<IObjectMetadata>();

            // Pairs each object id with its change time, turning local times into UTC, then
            // attaches the path. Zip stops at the shorter input, so surplus paths or times are
            // dropped. mediaPaths is enumerated twice (in GetObjectIds and in the second Zip), so
            // it must yield the same items in the same order each time. The query is lazy and runs
            // as the loop walks it.
            IEnumerable<MetadataQueryWithMediaPath> queryListComplete =
                this.pathMapper.GetObjectIds(mediaPaths).Zip(lastChangeTimes,
                                                             (a, b) =>
                                                                 new
                                                                 MetadataQueryWithMediaPath
                                                                 {
                                                                     ObjectId = a,
                                                                     FileChangeDate =
                                                                         b.Kind == DateTimeKind.Local ? b.ToUniversalTime() : b
                                                                 }
                                                             ).Zip(mediaPaths, (a, b) => 
                                                                 a.SetMediaPath(b));



            List<MetadataQueryWithMediaPath> queryListOneBatch = new List<MetadataQueryWithMediaPath>();

            int index = 0;
            foreach (var q in queryListComplete)
            {
                queryListOneBatch.Add(q);
                // The pre-incremented counter fires on the 20th, 40th and later multiples; each
                // batch is passed GmdsUpdate.SyncAsync, so new records go through gmdsWriter.
                if (++index % RecordsToHandle == 0)
                {
                    IEnumerable<IObjectMetadata> md = this.GetManyMetadataOneBatch(queryListOneBatch, keySet, GmdsUpdate.SyncAsync);
                    resultList.AddRange(md);
                    // Clearing can reuse the list because GetManyMetadataOneBatch built its
                    // results eagerly and AddRange has already copied them.
                    queryListOneBatch.Clear();
                }
            }

            // Handles the remainder smaller than a full batch; with an exact multiple of 20 the
            // list is empty here and this step is skipped.
            if (queryListOneBatch.Count() > 0)
            {
                IEnumerable<IObjectMetadata> md = this.GetManyMetadataOneBatch(queryListOneBatch, keySet, GmdsUpdate.SyncAsync);
                resultList.AddRange(md); 
            }

            return resultList;
        }


        /// <summary>
        /// Gets the range of metadata of a set of mediaObjectIds.
        /// </summary>
        public IEnumerable<IObjectMetadata> GetManyMetadata(IEnumerable<MediaObjectId> mediaObjectIds, IEnumerable<IPropertyKey> keySet, IEnumerable<DateTime> lastChangeTimes)
        {
            // This overload only reads stored records: nothing is extracted from files, and the
            // change times are passed on as given, without UTC conversion.
            if (mediaObjectIds == null) throw new ArgumentNullException("mediaObjectIds");
            if (lastChangeTimes == null) throw new ArgumentNullException("lastChangeTimes");

            IList<MetadataQuery> queryList = new List<MetadataQuery>();

            // Each id is paired with the time at the same position; a times sequence shorter than
            // the ids makes ElementAt throw ArgumentOutOfRangeException.
            for (int i = 0; i < mediaObjectIds.Count(); i++)
            {
                var query = new MetadataQuery
                {
                    ObjectId = mediaObjectIds.ElementAt(i),
                    FileChangeDate = lastChangeTimes.ElementAt(i)
                };

                queryList.Add(query);
            }

            List<IObjectMetadata> resultList = new List<IObjectMetadata>();
            
            IDictionary<MediaObjectId, IObjectMetadata> resultDict = this.globalMetadataStore.GetMetadataForRange(queryList, keySet);

            // Results keep the order of mediaObjectIds; ids the store did not return produce a
            // null entry instead of being skipped.
            foreach (MediaObjectId objId in mediaObjectIds)
            {
                IObjectMetadata metadata = null;
                resultDict.TryGetValue(objId, out metadata);
                resultList.Add(metadata);
            }

            return resultList;
        }


        /// <summary>
        /// Single-object read that also reports through course whether extraction was started
        /// (GmdpCourse.WriteToDB) or the stored record was enough (GmdpCourse.Nothing).
        /// </summary>
        public IObjectMetadata GetMetadataWithCourseInfo(IMediaPath mediaPath, IEnumerable<IPropertyKey> keySet, DateTime lastChangeTime, out GmdpCourse course, GmdsUpdate mode)
        {
            course = GmdpCourse.Nothing;
            if (mediaPath == null) throw new ArgumentNullException("mediaPath");
            CheckUnallowedReading(keySet);

            MediaObjectId objectId = this.pathMapper.GetObjectId(mediaPath);

            // Stored times are compared in UTC, so a local time is converted; Utc and Unspecified
            // values pass through unchanged.
            if (lastChangeTime.Kind == DateTimeKind.Local)
            {
                lastChangeTime = lastChangeTime.ToUniversalTime();
            }


            IObjectMetadata GPSMetaData = null;

            // When latitude is requested, the four GPS keys are read as a separate record with
            // DateTime.MinValue instead of the file's change time; GetMetadataInternal may merge
            // that record into the result.
            if (keySet.Contains(PropertyKeyFactory.Create(PredefinedPropertyKey.GPSLatitude)))
            {
                var keys = new IPropertyKey[]
                               {
                                   PropertyKeyFactory.Create(PredefinedPropertyKey.GPSLatitude), 
                                   PropertyKeyFactory.Create(PredefinedPropertyKey.GPSLatitudeRef), 
                                   PropertyKeyFactory.Create(PredefinedPropertyKey.GPSLongitude), 
                                   PropertyKeyFactory.Create(PredefinedPropertyKey.GPSLongitudeRef)
                               };
                GPSMetaData = this.globalMetadataStore.GetMetadata(objectId, DateTime.MinValue, keys);
            }

            // The main stored record for the requested keys at the file's change time; null when
            // the store has no record, which GetMetadataInternal treats as a file unknown to the
            // store.
            IObjectMetadata storedMetadata = this.globalMetadataStore.GetMetadata(objectId, lastChangeTime, keySet);


            return this.GetMetadataInternal(objectId, mediaPath, storedMetadata, GPSMetaData, keySet, lastChangeTime, out course, mode);

        }


        /// <summary>
        /// Core read path shared by single and batch reads. It starts from the stored record and
        /// finds the keys still needing extraction. It returns early when none are left, the file
        /// is gone or no key can be retrieved; otherwise it extracts, merges, marks attempted keys
        /// and hands the new data to the store according to mode.
        /// </summary>
        private IObjectMetadata GetMetadataInternal(MediaObjectId objectId, IMediaPath mediaPath, IObjectMetadata storedMetadata, IObjectMetadata GPSMetaData, IEnumerable<IPropertyKey> keySet, DateTime lastChangeTime, out GmdpCourse course, GmdsUpdate mode)
        {
            course = GmdpCourse.Nothing;
            if (objectId == null) throw new ArgumentNullException("objectId");
            CheckUnallowedReading(keySet);

            // False when the record is synthesized below; then every requested key counts as
            // missing and the extracted record replaces the synthesized one outright.
            bool metadataIsDbRecord = true;
            bool hasMergedGPSMetadata = false;

            if (storedMetadata == null)
            {
                // File not know to Gmds
                storedMetadata = this.globalMetadataStore.CreateEmptyObjectMetadata();
                // The synthesized record carries the caller's change time, so it describes the
                // current version of the file.
                storedMetadata.ExtractionInfo.FileModificationTime = lastChangeTime;
                metadataIsDbRecord = false;
            }
            

            // Merge in stored GPS data for non-JPEG images whose record lacks it
            if (metadataIsDbRecord && GPSMetaData != null &&
                ( !storedMetadata.HasProperty(PropertyKeyFactory.Create(PredefinedPropertyKey.GPSLatitude)))
                && GPSMetaData.HasProperty(PropertyKeyFactory.Create(PredefinedPropertyKey.GPSLatitude))
                && FileExtensions.IsImage(objectId.BaseName) 
                && string.Compare(Path.GetExtension(objectId.BaseName), ".jpg", StringComparison.OrdinalIgnoreCase) != 0 
                && string.Compare(Path.GetExtension(objectId.BaseName), ".jpeg", StringComparison.OrdinalIgnoreCase) != 0)
            {
                // For example photo.PNG qualifies for the merge while photo.JPG and photo.jpeg do
                // not, as the extension comparison ignores case.
                storedMetadata.Combine(GPSMetaData);
                // Remembered so the same GPS values are copied into the record handed to the store
                // as well.
                hasMergedGPSMetadata = true;
            }

            // For a real record, CheckRetrievedMetadata decides which keys still need extraction;
            // for a synthesized one all requested keys do.
            IEnumerable<IPropertyKey> missingKeys = metadataIsDbRecord ? CheckRetrievedMetadata(keySet, storedMetadata, lastChangeTime, mediaPath) : keySet;

            // Count() forces the lazy filter from CheckRetrievedMetadata; with nothing missing the
            // stored record is returned as is and nothing is written.
            if (missingKeys.Count() == 0)
            {
                return storedMetadata;
            }

            // A file that no longer exists cannot be extracted, so whatever the store had,
            // possibly the empty synthesized record, is returned.
            if (!mediaPath.IsExisting())
            {
                return storedMetadata;
            }

            // Check out, if additional Metadata was requested which is not automatically in Extraction
            var allAdditionalKeys = Enum.GetValues(typeof(ExtendedPropertyKey)).OfType<ExtendedPropertyKey>();
            // Keys with a predefined id are kept. A key with PredefinedPropertyKey.NotSpecified is
            // kept only when an adder lists it, unless its name matches an ExtendedPropertyKey
            // value other than NotSpecified. For example, a custom key whose name matches no
            // ExtendedPropertyKey value survives only if some adder's Keys contain it.
            IEnumerable<IPropertyKey> retrievableProperties = missingKeys.Where(key =>
                {
                    if (key.Key == PredefinedPropertyKey.NotSpecified && (!allAdditionalKeys.Any(value => value.ToString() == key.PropertyName) ||
                        key.PropertyName == ExtendedPropertyKey.NotSpecified.ToString()))
                        return AdderContainsKey(key);
                    return true;
                });

            // As long as no key is retrievable there is nothing to do
            if (!retrievableProperties.Any())
            {
                // retrievableProperties is a lazy query; Any evaluates the filter here, and each
                // consumer below evaluates it again.
                return storedMetadata;
            }
            
            // Retrieve Data
            course |= GmdpCourse.WriteToDB;
            // Extraction fills a fresh record, not the stored one, so addedMetadata holds only
            // newly found data and is the record that goes to the store.
            IObjectMetadata addedMetadata = RetrieveMetadata(mediaPath.FindUri(), lastChangeTime, globalMetadataStore.CreateEmptyObjectMetadata(), retrievableProperties);
            // Adders run after the data services and write into the same fresh record, each
            // receiving the full retrievable key list.
            RetrieveAdderMetadata(mediaPath, addedMetadata, retrievableProperties);

            // A record the store marks as deleted, or one synthesized above, is replaced by the
            // fresh data; otherwise the fresh data is combined into the stored record returned to
            // the caller.
            if (storedMetadata.DatabaseInfo.IsDeleted || !metadataIsDbRecord)
            {
                storedMetadata = addedMetadata;
            }
            else
            {
                storedMetadata.Combine(addedMetadata);
            }

            // When the file was locked by another process nothing is marked, so the keys are tried
            // again on the next read. Otherwise every requested key still missing after the merge
            // is marked as attempted, which makes IsKeyNeededToExtract skip it next time instead
            // of re-reading a file that lacks it.
            if (!addedMetadata.ExtractionInfo.IsUsedByOtherProcess)
            {
                foreach (IPropertyKey key in keySet.Where(key => IsKeyNeededToExtract(key, storedMetadata)))
                {
                    addedMetadata.ExtractionInfo.SetHasPropertyBeenTriedToExtract(key);
                }    
            }

            // The stored record is offered to the new record's AddHasPropertyBeenTriedToExtract as
            // an IMediaObjectExtractionInfo; the as-cast yields null when the stored record does
            // not implement that interface.
            addedMetadata.ExtractionInfo.AddHasPropertyBeenTriedToExtract(storedMetadata as IMediaObjectExtractionInfo);

            // Without this copy, the record going to the store would lack the GPS values merged
            // into storedMetadata earlier.
            if (hasMergedGPSMetadata)
            {
                addedMetadata.Combine(GPSMetaData);
            }


            // NewThread stores directly in the store and SyncAsync queues through gmdsWriter; any
            // other mode writes nothing, although course still reports WriteToDB.
            switch (mode)
            {
                case GmdsUpdate.NewThread:
                    globalMetadataStore.Store(objectId, addedMetadata);
                    break;
                case GmdsUpdate.SyncAsync:
                    gmdsWriter.Store(objectId, addedMetadata);
                    break;
            }

            // When the fresh data was combined into the stored record, that record takes over the
            // fresh record's database info; when it was replaced, both are the same object and
            // nothing is needed.
            if (storedMetadata != addedMetadata)
            {
                storedMetadata.AdoptDatabaseInfo(addedMetadata.DatabaseInfo);
            }
        
            return storedMetadata;
        }

        /// <summary>
        /// Resolves the path to an id and delegates to the store's offline read; no file access or
        /// extraction happens.
        /// </summary>
        public IObjectMetadata GetMetadataForOfflineFile(IMediaPath mediaPath, IEnumerable<IPropertyKey> keySet)
        {
            MediaObjectId objectId = this.pathMapper.GetObjectId(mediaPath);
            return this.globalMetadataStore.GetMetadataForOfflineFile(objectId, keySet);
        }

        public IObjectMetadata GetMetadataForOfflineFile(MediaObjectId objectId, IEnumerable<IPropertyKey> keySet)
        {
            // Id-based form of the offline read; the path mapper is not involved.
            return this.globalMetadataStore.GetMetadataForOfflineFile(objectId, keySet);
        }

        /// <summary>
        /// Decides which keys need extraction for a record that came from the store. A deleted
        /// record with a missing file yields no keys, and a deleted record with an existing file is
        /// judged as empty, so every untried key is needed. A live record whose modification time
        /// differs from lastChangeTime is outdated: if it holds data it is logged and replaced by
        /// an empty record, otherwise it just receives the new time.
        /// </summary>
        private IEnumerable<IPropertyKey> CheckRetrievedMetadata(IEnumerable<IPropertyKey> keySet, IObjectMetadata metadataObject, DateTime lastChangeTime, IMediaPath mediaPath)
        {
            // Delete or replace empty metadata record

            if (metadataObject.DatabaseInfo.IsDeleted)
            {
                // An empty key array makes GetMetadataInternal return the deleted record without
                // extracting anything.
                if (!mediaPath.IsExisting()) return new IPropertyKey[0];

                // Only the local variable is replaced; the caller keeps its own record, and the
                // returned keys are judged against this empty one.
                metadataObject = globalMetadataStore.CreateEmptyObjectMetadata();
            }
            else
            {
                // A stored time that differs from the file's change time means the record
                // describes an older version of the file.
                if (!MetadataComparer.AreEqual(metadataObject.ExtractionInfo.FileModificationTime, lastChangeTime, false))
                {
                    // Only report errors in real users files
                    if (!metadataObject.IsEmpty)
                    {
                        Logger.Error("Outdated metadata received");
                        metadataObject = globalMetadataStore.CreateEmptyObjectMetadata();
                    }

                    // For a record that was empty this updates the caller's object in place; for a
                    // replaced one it updates the local empty record.
                    metadataObject.ExtractionInfo.FileModificationTime = lastChangeTime;
                }
            }

            // Lazy: the filter runs when the caller enumerates, against the record metadataObject
            // points to after the checks above.
            return keySet.Where(key => IsKeyNeededToExtract(key, metadataObject));
        }


        /// <summary>
        /// A key is needed when no earlier attempt is recorded and no value exists yet. Stream-only
        /// keys count as present if any stream has them; other keys are looked up in the general
        /// metadata. For example, a stream-only key found in stream 2 of 3 stops the scan there and
        /// is not needed.
        /// </summary>
        private static bool IsKeyNeededToExtract(IPropertyKey key, IObjectMetadata md)
        {
            bool isNeeded = false;
            if (!md.ExtractionInfo.GetHasPropertyBeenTriedToExtract(key))
            {
                if (PropertyKeyFactory.StreamOnlyProperties.Contains(key))
                {
                    var found = false;
                    // The increment clause sets found before ++i, so the loop condition sees the
                    // result for the stream just checked; with zero streams the loop does nothing
                    // and the key is needed.
                    for (int i = 0; i < md.StreamCount && !found; found = md.GetStreamMetadata(i).HasProperty(key), ++i)
                    {
                    }
                    if (!found) isNeeded = true;
                }
                else
                {
                    if (!md.GeneralMetadata.HasProperty(key)) isNeeded = true;
                }
            }
            return isNeeded;
        }

        /// <summary>
        /// Adders are appended in call order and later run in that order; null is ignored, and the
        /// same adder may be added more than once.
        /// </summary>
        public void AddAdder(IMetadataAdder adder)
        {
            if (adder != null)
            {
                this.adders.Add(adder);
            }
        }

        /// <summary>
        /// Each adder receives the shared target record and may add whatever it finds for the given
        /// keys.
        /// </summary>
        private void RetrieveAdderMetadata(
            IMediaPath mediaPath, 
            IObjectMetadata targetMetadata, 
            IEnumerable<IPropertyKey> missingKeys)
        {
            foreach (IMetadataAdder adder in this.adders)
            {
                adder.AddMetadata(mediaPath, targetMetadata, missingKeys);
            }
        }

        /// <summary>
        /// True as soon as any registered adder lists the key; with no adders registered the result
        /// is false.
        /// </summary>
        private bool AdderContainsKey(IPropertyKey key)
        {
            var value = false;
            foreach (IMetadataAdder adder in this.adders)
            {
                if (adder.Keys.Contains(key))
                {
                    value = true;
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// Extracts the requested keys from the file behind itemUri through the COM data services
        /// into targetMetadata and returns it. It also records the file time and size. COM and IO
        /// failures are reflected in ExtractionInfo instead of thrown, and other exceptions
        /// propagate.
        /// </summary>
        private static IObjectMetadata RetrieveMetadata(
            Uri itemUri, 
            DateTime timeStamp, 
            IObjectMetadata targetMetadata, 
            IEnumerable<IPropertyKey> requestedKeys)
        {
            // Union adds the file-size key, so the sequence is never empty and the Max below
            // cannot throw for lack of elements.
            IEnumerable<IPropertyKey> checkedRequestedKeys = requestedKeys.Union(myExtraKeys);

            // The deepest level among all keys decides the extraction depth for the whole request.
            var extractionLevel = checkedRequestedKeys.Max(key => key.ExtractionLevel);
            // Flag word for GetObjectMetaData: 136 is combined with 256 when the level reaches
            // Extended, otherwise with 1024; for example 136 | 256 = 392 and 136 | 1024 = 1160.
            var flags = (uint)(136 | ((extractionLevel >= ExtractionLevel.Extended) ? 256 : 1024));
            // The data services select properties by legacy id, so each key's LegacyId forms the
            // include list.
            var includeSet = new NMCFConstStringList(from key in checkedRequestedKeys select key.LegacyId);

            try
            {
                INMDSGetObjectMetaData2 dataServices = UriAccessFactory.OpenUriAs<INMDSGetObjectMetaData2>(itemUri);

                // When the URI cannot be opened with this interface, the target is returned
                // unchanged and nothing is marked as attempted.
                if (dataServices == null) return targetMetadata;

                try
                {
                    // The nested try/finally blocks release each COM object in reverse order of
                    // acquisition, even when copying throws.
                    INMFMediaObjectMetaData objectMetadata = dataServices.GetObjectMetaData(flags, includeSet);
                    if (objectMetadata != null)
                    {
                        try
                        {
                            // General properties are copied first, then one stream container is
                            // appended per readable source stream.
                            RetrieveFileMetadata(objectMetadata, targetMetadata, checkedRequestedKeys, extractionLevel);
                            RetrieveStreamMetadata(objectMetadata, targetMetadata, checkedRequestedKeys, extractionLevel);

                            // The modification time recorded is the one the caller passed in, not
                            // one read from the file.
                            targetMetadata.ExtractionInfo.FileModificationTime = timeStamp;

                            // Prefers the size extracted as metadata; otherwise the directory
                            // entry of the file is opened to read it.
                            var size = targetMetadata.GeneralMetadata.TryGetObject(myExtraKeys.First()) as long?;
                            if (size != null)
                                targetMetadata.ExtractionInfo.Size = (long)size;
                            else
                            {
                                INMDSDirEntryBasicInfo file = null;
                                try
                                {
                                    file = UriAccessFactory.OpenUriAs<INMDSDirEntryBasicInfo>(itemUri);
                                    NMDSInt64 tempSize = file.GetFileSize();
                                    // The 64-bit size is rebuilt from two 32-bit halves; casting
                                    // the low half to uint keeps a value with its top bit set from
                                    // being sign-extended. For example lHigh = 1 and a low half of
                                    // all ones give 4294967296 + 4294967295 = 8589934591.
                                    targetMetadata.ExtractionInfo.Size = (((long)tempSize.lHigh) << 32) + ((uint)tempSize.lLow);
                                }
                                finally
                                {
                                    // Released here because this object is opened separately from
                                    // dataServices and is not covered by the outer finally blocks.
                                    if (file != null) Marshal.ReleaseComObject(file);
                                }
                            }

                            // Strip additionally set keys out again
                            foreach (IPropertyKey key in myExtraKeys)
                            {
                                if (!requestedKeys.Contains(key)) targetMetadata.GeneralMetadata.Remove(myExtraKeys.First());
                            }
                        }
                        finally
                        {
                            ReleaseIfComObject(objectMetadata);
                        }
                    }
                }
                finally
                {
                    ReleaseIfComObject(dataServices);
                }
            }
            catch (Exception e)
            {
                // Only COM and IO failures are absorbed; they are traced with the URI, and
                // processing of the current request carries on with what was found.
                if (e.IsComException() || e.IsIORelatedException())
                {
                    Trace.TraceError(string.Format(CultureInfo.InvariantCulture, "Extraction for {0} failed: {1}", itemUri, e));
                    // GetHRForException yields the HRESULT, compared as an unsigned value against
                    // the sharing-violation code.
                    var win32errorCode = (uint)Marshal.GetHRForException(e);
                    // A locked file sets IsUsedByOtherProcess, which stops GetMetadataInternal
                    // from marking keys as attempted, so a later read retries them.
                    if (e.GetType() == typeof(FileLoadException) &&
                        win32errorCode == 0x80070020 /* ERROR_SHARING_VIOLATION */)
                    {
                        targetMetadata.ExtractionInfo.IsUsedByOtherProcess = true;
                    }
                    else
                    {
                        // Any other COM or IO failure marks every requested key still lacking a
                        // value as attempted, so later reads do not keep retrying a file that
                        // cannot be read.
                        foreach (IPropertyKey key in requestedKeys.Where(k => !targetMetadata.HasProperty(k)))
                        {
                            targetMetadata.ExtractionInfo.SetHasPropertyBeenTriedToExtract(key);
                        }
                    }
                }
                else
                {
                    throw;
                }
            }

            return targetMetadata;

        }


        /// <summary>
        /// Copies every property listed by the source's general container into the target's general
        /// metadata, without filtering by requestedKeys; the property list, its enumerator and the
        /// container are each released in their own finally block.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "dynamically used through reflection")]
        private static void RetrieveFileMetadataOld(INMFMediaObjectMetaData objectMetadata, IObjectMetadata targetMetadata, IEnumerable<IPropertyKey> requestedKeys, ExtractionLevel extractionLevel)
        {
            IPropertyContainer generalMetdataTarget = targetMetadata.GeneralMetadata;
            var generalMetadata = objectMetadata.GetGeneralMetaData() as INMFPropertyContainer2;

            if (generalMetadata != null)
            {
                try
                {
                    INMFConstStringList propertyList = generalMetadata.GetPropertyList();
                    if (propertyList != null)
                    {
                        try
                        {
                            INMFStringEnumerator propertyIter = propertyList.GetEnumerator();
                            if (propertyIter != null)
                            {
                                try
                                {
                                    while (propertyIter.MoveNext())
                                    {
                                        var currentPropertyLegacyName = propertyIter.GetCurrent();
                                        var key = PropertyKeyFactory.TryCreateFromLegacyId(currentPropertyLegacyName, requestedKeys, extractionLevel);

                                        SetPropertyValue(generalMetadata, currentPropertyLegacyName, generalMetdataTarget, key, targetMetadata.ExtractionInfo);

                                    }
                                }
                                finally
                                {
                                    Marshal.ReleaseComObject(propertyIter);
                                }
                            }
                        }
                        finally
                        {
                            Marshal.ReleaseComObject(propertyList);
                        }
                    }
                }
                finally
                {
                    Marshal.ReleaseComObject(generalMetadata);
                }
            }
        }


        /// <summary>
        /// Appends one target container per source stream that supports INMFPropertyContainer2 and
        /// copies all its properties. An ArgumentException from key conversion ends copying for
        /// that stream only, and the container stays appended.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "dynamically used through reflection")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "extractionLevel", Justification = "same method signature is needed for reflection")]
        private static void RetrieveStreamMetadataOld(INMFMediaObjectMetaData objectMetadata, IObjectMetadata targetMetadata, IEnumerable<IPropertyKey> requestedKeys, ExtractionLevel extractionLevel)
        {

            for (var i = 0; i < objectMetadata.GetStreamCount(); ++i)
            {
                var stream = objectMetadata.GetStreamMetaData(i) as INMFPropertyContainer2;
                if (stream != null)
                {
                    IPropertyContainer currentStream = new PropertyContainer();
                    targetMetadata.AppendStream(currentStream);

                    try
                    {
                        foreach (var streamAttribute in new NMCFStringListEnumerable(stream.GetPropertyList()))
                        {
                            var key = PropertyKeyFactory.TryCreateFromLegacyId(streamAttribute, requestedKeys, extractionLevel);

                            SetPropertyValue(stream, streamAttribute, currentStream, key, targetMetadata.ExtractionInfo);
                        }
                    }
                    catch (ArgumentException)
                    {
                        // thrown if the PropertyKeyFactory cannot convert the property id; ignored
                    }
                    finally
                    {
                        Marshal.ReleaseComObject(stream);
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as RetrieveFileMetadataOld, but only properties that map to a key contained in
        /// requestedKeys are copied.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "dynamically used through reflection")]
        private static void RetrieveFileMetadata2(INMFMediaObjectMetaData objectMetadata, IObjectMetadata targetMetadata, IEnumerable<IPropertyKey> requestedKeys, ExtractionLevel extractionLevel)
        {
            IPropertyContainer generalMetdataTarget = targetMetadata.GeneralMetadata;
            var generalMetadata = objectMetadata.GetGeneralMetaData() as INMFPropertyContainer2;

            if (generalMetadata != null)
            {
                try
                {
                    INMFConstStringList propertyList = generalMetadata.GetPropertyList();
                    if (propertyList != null)
                    {
                        try
                        {
                            INMFStringEnumerator propertyIter = propertyList.GetEnumerator();
                            if (propertyIter != null)
                            {
                                try
                                {
                                    while (propertyIter.MoveNext())
                                    {
                                        var currentPropertyLegacyName = propertyIter.GetCurrent();
                                        var key = PropertyKeyFactory.TryCreateFromLegacyId(currentPropertyLegacyName, requestedKeys, extractionLevel);
                                        if (key != null && requestedKeys.Contains(key))
                                        {
                                            SetPropertyValue(generalMetadata, currentPropertyLegacyName, generalMetdataTarget, key, targetMetadata.ExtractionInfo);
                                        }
                                    }
                                }
                                finally
                                {
                                    Marshal.ReleaseComObject(propertyIter);
                                }
                            }
                        }
                        finally
                        {
                            Marshal.ReleaseComObject(propertyList);
                        }
                    }
                }
                finally
                {
                    Marshal.ReleaseComObject(generalMetadata);
                }
            }
        }

        /// <summary>
        /// Stream form of the filtered copy: properties that map to no key, or to a key not
        /// requested, are skipped.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "dynamically used through reflection")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "extractionLevel", Justification = "same method signature is needed for reflection")]
        private static void RetrieveStreamMetadata2(INMFMediaObjectMetaData objectMetadata, IObjectMetadata targetMetadata, IEnumerable<IPropertyKey> requestedKeys, ExtractionLevel extractionLevel)
        {
            for (var i = 0; i < objectMetadata.GetStreamCount(); ++i)
            {
                var stream = objectMetadata.GetStreamMetaData(i) as INMFPropertyContainer2;
                if (stream != null)
                {
                    IPropertyContainer currentStream = new PropertyContainer();
                    targetMetadata.AppendStream(currentStream);

                    try
                    {
                        foreach (var streamAttribute in new NMCFStringListEnumerable(stream.GetPropertyList()))
                        {
                            var key = PropertyKeyFactory.TryCreateFromLegacyId(streamAttribute, requestedKeys, extractionLevel);
                            if (key != null && requestedKeys.Contains(key))
                            {
                                SetPropertyValue(stream, streamAttribute, currentStream, key, targetMetadata.ExtractionInfo);
                            }
                        }
                    }
                    catch (ArgumentException)
                    {
                        // thrown if the PropertyKeyFactory cannot convert the property id; ignored
                    }
                    finally
                    {
                        Marshal.ReleaseComObject(stream);
                    }
                }
            }
        }

        /// <summary>
        /// Used by RetrieveMetadata for the general part: hands the source container to
        /// CopyINMCFPropertyContainerToIPropertyContainer, which iterates the requested keys and
        /// also releases the container.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "extractionLevel", Justification = "same method signature is needed for reflection")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "dynamically used through reflection")]
        private static void RetrieveFileMetadata(
            INMFMediaObjectMetaData objectMetadata, 
            IObjectMetadata targetMetadata, 
            IEnumerable<IPropertyKey> requestedKeys, 
            ExtractionLevel extractionLevel)
        {
            var targetContainer = targetMetadata.GeneralMetadata;
            var sourceGeneral = objectMetadata.GetGeneralMetaData() as INMFPropertyContainer2;

            if (sourceGeneral != null)
            {
                CopyINMCFPropertyContainerToIPropertyContainer(
                    sourceGeneral,
                    targetContainer,
                    requestedKeys,
                    targetMetadata.ExtractionInfo,
                    extractionLevel);
            }
        }

        /// <summary>
        /// Used by RetrieveMetadata for streams: one target container is appended per readable
        /// source stream before copying, and the copy is given no extraction info, so stream values
        /// get no source type.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "dynamically used through reflection")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "extractionLevel", Justification="unused as this code is needed for reflection ")]
        private static void RetrieveStreamMetadata(
            INMFMediaObjectMetaData objectMetadata, 
            IObjectMetadata targetMetadata, 
            IEnumerable<IPropertyKey> requestedKeys, 
            ExtractionLevel extractionLevel)
        {
            for (var i = 0; i < objectMetadata.GetStreamCount(); ++i)
            {
                var stream = objectMetadata.GetStreamMetaData(i) as INMFPropertyContainer2;
                if (stream != null)
                {
                    IPropertyContainer currentStream = new PropertyContainer();
                    targetMetadata.AppendStream(currentStream);
                    
                    CopyINMCFPropertyContainerToIPropertyContainerOtherWay(
                        stream, 
                        currentStream, 
                        requestedKeys,
                        null, 
                        extractionLevel);
                }
            }
        }

        /// <summary>
        /// Walks the requested keys rather than the source's properties, copying each key that has
        /// a legacy id present in the source. The source is released in finally, so callers must
        /// not use it afterwards.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="extractionLevel", Justification="unused as IKey in commons still not implemented")]
        private static void CopyINMCFPropertyContainerToIPropertyContainer(
            INMFPropertyContainer2 source, 
            IPropertyContainer target, 
            IEnumerable<IPropertyKey> requestedKeys, 
            IMediaObjectExtractionInfo extractionInfo, 
            ExtractionLevel extractionLevel)
        {
            try
            {
                foreach (IPropertyKey key in requestedKeys)
                {
                    if (!string.IsNullOrEmpty(key.LegacyId) && source.HasProperty(key.LegacyId))
                    {
                        SetPropertyValue(source, key.LegacyId, target, key, extractionInfo);
                    }
                }
            }
            finally
            {
                ReleaseIfComObject(source);
            }
        }


        /// <summary>
        /// Walks the source's property list and copies each property for which
        /// TryCreateFromLegacyId returns a key. A null source is ignored; the source is released in
        /// finally, and an ArgumentException from key conversion stops the remaining properties.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "extractionLevel", Justification = "unused as IKey in commons still not implemented")]
        private static void CopyINMCFPropertyContainerToIPropertyContainerOtherWay(
            INMFPropertyContainer2 source, IPropertyContainer target, IEnumerable<IPropertyKey> requestedKeys,
            IMediaObjectExtractionInfo extractionInfo, ExtractionLevel extractionLevel)
        {
            if (source != null)
            {
                try
                {
                    foreach (var streamAttribute in new NMCFStringListEnumerable(source.GetPropertyList()))
                    {
                        var key = PropertyKeyFactory.TryCreateFromLegacyId(streamAttribute, requestedKeys,
                                                                           extractionLevel);
                        if (key != null )
                        {
                            SetPropertyValue(source, streamAttribute, target, key, extractionInfo);
                        }
                    }
                }
                catch (ArgumentException)
                {
                    // thrown if the PropertyKeyFactory cannot convert the property id; ignored
                }
                finally
                {
                    ReleaseIfComObject(source);
                }
            }
        }

        /// <summary>
        /// Releases a data services object; one the data services handed out as a managed object
        /// (not through COM) has nothing to release.
        /// </summary>
        private static void ReleaseIfComObject(object dataServicesObject)
        {
            // Marshal.IsComObject throws on null, so every caller passes only non-null objects.
            if (Marshal.IsComObject(dataServicesObject))
            {
                Marshal.ReleaseComObject(dataServicesObject);
            }
        }

        /// <summary>
        /// Copies one named property from a COM container into the target under targetKey, choosing
        /// the setter from the value's basic type. On success the key is marked as coming from Gmdp
        /// when extractionInfo is given. COM failures and InvalidCastException are logged and skip
        /// only this property; other exceptions propagate.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "dynamically used through reflection")]
        private static void SetPropertyValue(
            INMFPropertyContainer2 sourceContainer,
            string propertyName,
            IPropertyContainer targetContainer,
            IPropertyKey targetKey,
            IMediaObjectExtractionInfo extractionInfo)
        {
            try
            {
                // Callers that map legacy names may pass no key; that is rejected before any COM
                // call is made.
                if (targetKey == null)
                {
                    throw new SmmException("Missing key for target property");
                }

                bool hasBeenSet = true;

                PROPERTY_VALUE_TYPE type = sourceContainer.GetBasicTypeInfo(propertyName);
                switch (type)
                {
                    case PROPERTY_VALUE_TYPE.PV_TYPE_STRING:
                        targetContainer.SetString(
                            targetKey,
                            sourceContainer.GetString(propertyName));
                        break;
                    case PROPERTY_VALUE_TYPE.PV_TYPE_INT32:
                        targetContainer.SetInt32(
                            targetKey,
                            // DataService.Property has 32 bit=long
                            (int)sourceContainer.GetLong(propertyName));
                        break;
                    case PROPERTY_VALUE_TYPE.PV_TYPE_INT64:
                        targetContainer.SetInt64(
                            targetKey,
                            // DataService.Property has 64 bit=long long
                            sourceContainer.GetInt64(propertyName));

                        break;
                    case PROPERTY_VALUE_TYPE.PV_TYPE_BOOL:
                        targetContainer.SetBoolean(
                            targetKey,
                            sourceContainer.GetBoolean(propertyName));
                        break;
                    case PROPERTY_VALUE_TYPE.PV_TYPE_DOUBLE:
                        targetContainer.SetDouble(
                            targetKey,
                            sourceContainer.GetDouble(propertyName));
                        break;
                    case PROPERTY_VALUE_TYPE.PV_TYPE_RAWBYTES:
                        // Raw bytes come back as a separate value object; anything not supporting
                        // INMFPropertyValueBytes is rejected as a type mismatch.
                        var byteValue = sourceContainer.GetBytes(propertyName) as INMFPropertyValueBytes;
                        if (byteValue == null)
                        {
                            throw new SmmException("Property conversion byte array - type mismtach");
                        }

                        // set target
                        {
                            int length;
                            // The reported length sizes the managed buffer; Get hands back a
                            // pointer to COM task memory holding the bytes, which is copied and
                            // then freed here with FreeCoTaskMem, so releasing that memory is this
                            // method's job.
                            byteValue.GetLength(out length);
                            var bytes = new byte[length];

                            IntPtr pbuf;
                            unsafe
                            {
                                // Get writes the buffer address into pbuf, so the address of the
                                // local variable is passed, which needs an unsafe block.
                                byteValue.Get(out length, (IntPtr)(&pbuf));
                            }
                            Marshal.Copy(pbuf, bytes, 0, length);
                            Marshal.FreeCoTaskMem(pbuf);

                            targetContainer.SetBytes(targetKey, bytes);
                            hasBeenSet = true;
                        }
                        break;
                    case PROPERTY_VALUE_TYPE.PV_TYPE_COMPLEX:
                        // get an correct type of complex value
                        type = sourceContainer.GetExactTypeInfo(propertyName);

                        // Complex values need their exact type; only timestamps, dimensions and
                        // doubles are supported, and every other exact type throws SmmException.
                        switch (type)
                        {
                            case PROPERTY_VALUE_TYPE.PV_TYPE_TIMESTAMP:
                                // The timestamp is rebuilt from its file-time halves by
                                // ConvertToDateTime.
                                targetContainer.SetTimestamp(
                                    targetKey,
                                    ConvertToDateTime(sourceContainer, propertyName),
                                    true);
                                break;
                            case PROPERTY_VALUE_TYPE.PV_TYPE_DIMENSION:
                                var width = 0;
                                // GetDimension returns the height and writes the width through the
                                // ref argument.
                                var height = sourceContainer.GetDimension(propertyName, ref width);
                                targetContainer.SetDimension(
                                    targetKey,
                                    new Dimension {Width = width, Height = height});
                                break;
                            case PROPERTY_VALUE_TYPE.PV_TYPE_DOUBLE:
                                targetContainer.SetDouble(targetKey, sourceContainer.GetDouble(propertyName));
                                break;
                            
                            case PROPERTY_VALUE_TYPE.PV_TYPE_STRING:
                            case PROPERTY_VALUE_TYPE.PV_TYPE_INT32:
                            case PROPERTY_VALUE_TYPE.PV_TYPE_INT64:
                            case PROPERTY_VALUE_TYPE.PV_TYPE_BOOL:
                            case PROPERTY_VALUE_TYPE.PV_TYPE_COMPLEX:
                            case PROPERTY_VALUE_TYPE.PV_TYPE_DOUBLE_ARRAY:
                            case PROPERTY_VALUE_TYPE.PV_TYPE_RAWBYTES:
                            default:
                                throw new SmmException("Cannot convert metadata from DataServices format (Complex)");

                        }
                        break;

                    case PROPERTY_VALUE_TYPE.PV_UNDEFINED:
                        {
                            // not known - for example a invalid date
                            hasBeenSet = false;
                            // Undefined values set nothing and leave the source type unmarked, so
                            // the key stays absent from the target.
                            break;
                        }

                    case PROPERTY_VALUE_TYPE.PV_TYPE_DOUBLE_ARRAY:
                    case PROPERTY_VALUE_TYPE.PV_TYPE_DATAOBJECT:
                    default:
                        throw new SmmException("Cannot convert metadata from DataServices format");
                }

                if (hasBeenSet && extractionInfo != null)
                {
                    extractionInfo.SetPropertySourceType(
                        targetKey,
                        PropertySource.Gmdp);
                }
            }
            catch (Exception e)
            {
                // Exceptions that are neither COM exceptions nor InvalidCastException go back to
                // the caller unchanged.
                if (e.IsComException() || e is InvalidCastException)
                {
                    Logger.Error(string.Format(CultureInfo.InvariantCulture, "Fatal error while retrieving {0}: {1}", propertyName, e));
                }
                else
                {
                    throw;
                }
            }

        }

        /// <summary>
        /// Joins the two 32-bit halves of the file time into one 64-bit count and converts it with
        /// DateTime.FromFileTime, which yields local time.
        /// </summary>
        private static DateTime ConvertToDateTime(INMFPropertyContainer2 container, string propertyName)
        {
            var fileTime = container.GetTimeStamp(propertyName);
            long convertableFileTime = fileTime.dwLowDateTime + ((long)fileTime.dwHighDateTime << 32);
            return DateTime.FromFileTime(convertableFileTime);
        }

        #region metadata retrieval code


        /// <summary>
        /// Reflects once per type over its properties and keeps those with
        /// BasicMetadataIdentifierAttribute; later calls return the cached list. The lock makes
        /// lookup and insertion one step, so two threads cannot both add the same type, which
        /// Dictionary.Add would reject.
        /// </summary>
        private IEnumerable<PropertyAssignmentInfo> GetPropertyInformation(Type type)
        {
            lock (this.informationCacheLocker)
            {
                IEnumerable<PropertyAssignmentInfo> info;
                if (this.propertyInformationCache.TryGetValue(type, out info))
                {
                    return info;
                }

                var assignmentInfos = new List<PropertyAssignmentInfo>();
                foreach (PropertyInfo propInfo in type.GetProperties(propertyBindingFlags))
                {
                    // Only the first attribute of that type on a member is used, and inherited
                    // attributes are not considered because inherit is false.
                    var att = propInfo.GetCustomAttributes(typeof(BasicMetadataIdentifierAttribute), false)
                                  .OfType<BasicMetadataIdentifierAttribute>().FirstOrDefault();

                    if (att != null)
                    {
                        assignmentInfos.Add(new PropertyAssignmentInfo(propInfo, att));
                    }
                }
                this.propertyInformationCache.Add(type, assignmentInfos);
                return assignmentInfos;
            }
        }

        /// <summary>
        /// Same caching as GetPropertyInformation, for methods; GetMethods without flags returns
        /// public members only, so non-public methods are not found.
        /// </summary>
        private IEnumerable<MethodInvocationInfo> GetMethodInformation(Type type)
        {
            lock (this.informationCacheLocker)
            {
                IEnumerable<MethodInvocationInfo> info;
                if (this.methodInformationCache.TryGetValue(type, out info))
                {
                    return info;
                }

                var invocationInfos = new List<MethodInvocationInfo>();
                foreach (MethodInfo methodInfo in type.GetMethods())
                {
                    var att = methodInfo.GetCustomAttributes(typeof(BasicMetadataIdentifierAttribute), false)
                                  .OfType<BasicMetadataIdentifierAttribute>().FirstOrDefault();

                    if (att != null)
                    {
                        invocationInfos.Add(new MethodInvocationInfo(methodInfo, att));
                    }
                }

                this.methodInformationCache.Add(type, invocationInfos);
                return invocationInfos;
            }
        }

        #endregion metadata retrieval code


        #region metadata storing code

        /// <summary>
        /// Calls ForceUpdate on the writer; StoreMetadata and StoreMetadataBatch call this before
        /// writing directly to the store.
        /// </summary>
        public void ForceGmdsUpdate()
        {
            this.gmdsWriter.ForceUpdate();
        }

        /// <summary>
        /// Change indexes as collected by the writer.
        /// </summary>
        public IEnumerable<long> GetChangeIndexes()
        {
            return this.gmdsWriter.GetChangeIndexes();
        }

        /// <summary>
        /// Resets the change indexes the writer has collected.
        /// </summary>
        public void ClearChangeIndexes()
        {
            this.gmdsWriter.ClearChangeIndexes();
        }


        /// <summary>
        /// Fills dataReceiver from metadata: the keys come from the attributes on its type, the
        /// values from GetMetadata, then attributed properties are set and attributed methods
        /// invoked. With lastChangeTime equal to DateTime.MinValue nothing is read, null is
        /// returned and the receiver stays untouched.
        /// </summary>
        public IObjectMetadata AdvancedGetMetadata(IMediaPath mediaPath, object dataReceiver, DateTime lastChangeTime, GmdsUpdate mode)
        {
            if (dataReceiver == null) throw new ArgumentNullException("dataReceiver");

            // Keys are taken from the receiver's runtime type, so attributes on a derived type
            // count as well.
            IEnumerable<IPropertyKey> keySet = GetRequiredPropertyKeys(dataReceiver.GetType());
            IObjectMetadata objectMetadata = null;
            if (lastChangeTime != DateTime.MinValue)
            {
                objectMetadata = GetMetadata(mediaPath, keySet, lastChangeTime, mode);

                AssignMetadataToProperties(dataReceiver, objectMetadata);
                PassMetadataToProcessingMethods(dataReceiver, objectMetadata);
            }
            return objectMetadata;

        }

        /// <summary>
        /// Lets callers learn the keys a receiver type needs, for example to fetch them in a batch
        /// and later pass the result to AssignMetadata.
        /// </summary>
        public IEnumerable<IPropertyKey> GetRequiredMetadata(Type typeOfDataReceiver)
        {
            return GetRequiredPropertyKeys(typeOfDataReceiver);
        }


        /// <summary>
        /// Properties are assigned before methods are invoked, the same order AdvancedGetMetadata
        /// uses.
        /// </summary>
        public void AssignMetadata(IObjectMetadata objectMetadata, object dataReceiver)
        {
            this.AssignMetadataToProperties(dataReceiver, objectMetadata);
            this.PassMetadataToProcessingMethods(dataReceiver, objectMetadata);
        }

        /// <summary>
        /// The lock is taken again inside GetPropertyInformation and GetMethodInformation on the
        /// same thread; Monitor locks are re-entrant, so this does not deadlock. The HashSet
        /// removes keys requested by several members.
        /// </summary>
        private IEnumerable<IPropertyKey> GetRequiredPropertyKeys(Type type)
        {
            lock (this.informationCacheLocker)
            {
                IEnumerable<IPropertyKey> keySet;
                if (this.requiredKeysCache.TryGetValue(type, out keySet))
                {
                    return keySet;
                }

                keySet = new HashSet<IPropertyKey>(this.EnumerateRequiredPropertyKeys(type).Distinct());

                this.requiredKeysCache.Add(type, keySet);
                return keySet;
            }
        }

        /// <summary>
        /// Lazy iterator yielding property keys first, then method keys, each in attribute order;
        /// it is consumed completely inside GetRequiredPropertyKeys.
        /// </summary>
        private IEnumerable<IPropertyKey> EnumerateRequiredPropertyKeys(Type typeOfDataReceiver)
        {
            foreach (PropertyAssignmentInfo assignmentInfo in this.GetPropertyInformation(typeOfDataReceiver))
            {
                foreach (IPropertyKey key in assignmentInfo.Attribute.Keys)
                {
                    yield return key;
                }
            }

            foreach (MethodInvocationInfo invocationInfo in this.GetMethodInformation(typeOfDataReceiver))
            {
                foreach (IPropertyKey key in invocationInfo.Attribute.Keys)
                {
                    yield return key;
                }
            }
        }

        /// <summary>
        /// For each attributed property, takes values from the general metadata or, for any other
        /// source, from the streams. With general metadata the first key with a usable value is
        /// assigned and the rest skipped; keyNumber tells AssignMetadataValue which converter
        /// applies. For example, with keys [A, B] and A missing, B is assigned with keyNumber 1.
        /// </summary>
        private void AssignMetadataToProperties(object dataReceiver, IObjectMetadata objectMetadata)
        {
            IPropertyContainer sourceGeneral = objectMetadata.GeneralMetadata;
            foreach (PropertyAssignmentInfo assignmentInfo in this.GetPropertyInformation(dataReceiver.GetType()))
            {
                BasicMetadataIdentifierAttribute attribute = assignmentInfo.Attribute;
                if (attribute.Source == MetadataSource.General)
                {
                    int keyNumber = 0;
                    foreach (IPropertyKey key in attribute.Keys)
                    {
                        object value = sourceGeneral.TryGetObject(key);
                        
                        if (!IsNullValue(value))
                        {
                            AssignMetadataValue(key, assignmentInfo.PropertyInfo, attribute, value, dataReceiver, keyNumber);
                            break;
                        }
                            
                        keyNumber++;
                    }
                }
                else
                {
                    int keyNumber = 0;
                    foreach (IPropertyKey key in attribute.Keys)
                    {
                        for (int i = 0; i < objectMetadata.StreamCount; i++)
                        {
                            object value = objectMetadata.GetStreamMetadata(i).TryGetObject(key);
                            if (!IsNullValue(value))
                            {
                                AssignMetadataValue(key, assignmentInfo.PropertyInfo, attribute, value, dataReceiver, keyNumber);
                                // This break leaves only the stream loop, so each later key with a
                                // value assigns again and the last such key sets the final
                                // property value; within one key, the first stream holding it
                                // wins.
                                break;
                            }
                        }

                        keyNumber++;
                    }
                }
            }            
        }

        /// <summary>
        /// DateTime.MinValue counts as no value, so a general property falls through to its next
        /// key.
        /// </summary>
        private static bool IsNullValue(object value)
        {
            if (value == null)
            {
                return true;
            }

            return value is DateTime && ((DateTime)value) == DateTime.MinValue;
        }

        /// <summary>
        /// Converts the value before setting the property: a single ConverterType wins, using its
        /// keyed form when it implements IMetadataValueConverterWithKey; next comes the converter
        /// at ConverterTypes[keyNumber] if present; then Convert.ChangeType for IConvertible
        /// values; otherwise the value is set unchanged. Converters are created anew on each call
        /// through their parameterless constructor.
        /// </summary>
        private static void AssignMetadataValue(IPropertyKey theKey, PropertyInfo propertyInfo, BasicMetadataIdentifierAttribute attribute, object value, object dataReceiver, int keyNumber)
        {
            if (attribute.ConverterType != null)
            {
                var converter = (IMetadataValueConverter)attribute.ConverterType.GetConstructor(Type.EmptyTypes).Invoke(null);
                var keyConverter = converter as IMetadataValueConverterWithKey;
                if (keyConverter == null)
                    value = converter.Convert(value);
                else
                {
                    value = keyConverter.Convert(value, theKey);
                }
            }
            else
                if (attribute.ConverterTypes != null && attribute.ConverterTypes.Count() > keyNumber && attribute.ConverterTypes[keyNumber] != null)
                {
                    value = ((IMetadataValueConverter)attribute.ConverterTypes[keyNumber].GetConstructor(Type.EmptyTypes).Invoke(null)).Convert(value);
                }
                else
                    if (value is IConvertible)
                    {
                        value = ConvertProperty(value, propertyInfo.PropertyType);
                    }

            // A read-only attributed property is reported only when a value is about to be
            // assigned to it.
            if (propertyInfo.CanWrite)
            {
                propertyInfo.SetValue(dataReceiver, value, null);
            }
            else
            {
                throw new SmmException("Readonly property with MetadataIdentifier attribute");
            }
        }

        /// <summary>
        /// True only for closed Nullable&lt;T&gt; types such as int?.
        /// </summary>
        private static bool IsNullableType(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

        /// <summary>
        /// Convert.ChangeType cannot target Nullable&lt;T&gt;, so the underlying type is used; for
        /// example, with target int? a long 5 becomes int 5. An InvalidCastException is logged and
        /// the default of the possibly unwrapped type is returned; other exceptions are logged and
        /// rethrown. A null value gives the default of the target type.
        /// </summary>
        private static object ConvertProperty(object value, Type targetType)
        {
            if (value != null)
            {
                try
                {
                    if (IsNullableType(targetType))
                    {
                        targetType = Nullable.GetUnderlyingType(targetType);
                    }

                    // The current culture drives the conversion, so a string like "1,5" parses
                    // differently under different cultures.
                    return Convert.ChangeType(value, targetType, CultureInfo.CurrentCulture);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                    if (!(ex is InvalidCastException))
                    {
                        throw;
                    }
                }
            }

            return DefaultValue(targetType);
        }

        /// <summary>
        /// Builds DefaultValueProvider&lt;T&gt; for the runtime type to obtain default(T): null for
        /// reference and nullable types, and a zero value such as 0 or false for other value types.
        /// </summary>
        private static object DefaultValue(Type targetType)
        {
            Type providerType = typeof(DefaultValueProvider<>).MakeGenericType(targetType);
            return providerType.GetProperty("Value").GetValue(null, null);
        }

        /// <summary>
        /// Invokes each attributed method with (key, value) for every key that has a value; with
        /// stream sources it is called once per stream holding the key. Unlike property assignment,
        /// a DateTime.MinValue value is passed on.
        /// </summary>
        private void PassMetadataToProcessingMethods(object dataReceiver, IObjectMetadata objectMetadata)
        {
            IPropertyContainer sourceGeneral = objectMetadata.GeneralMetadata;
            foreach (MethodInvocationInfo invocationInfo in this.GetMethodInformation(dataReceiver.GetType()))
            {
                BasicMetadataIdentifierAttribute attribute = invocationInfo.Attribute;
                if (attribute.Source == MetadataSource.General)
                {
                    foreach (IPropertyKey key in attribute.Keys)
                    {
                        Object value = sourceGeneral.TryGetObject(key);
                        if (value != null)
                        {
                            // Arguments go as an object array of key and value, so the method must
                            // take exactly two parameters accepting them, or Invoke throws.
                            invocationInfo.MethodInfo.Invoke(dataReceiver, new[] {key, value});
                        }
                    }
                }
                else
                {
                    foreach (IPropertyKey key in attribute.Keys)
                    {
                        for (int i = 0; i < objectMetadata.StreamCount; i++)
                        {
                            Object value = objectMetadata.GetStreamMetadata(i).TryGetObject(key);
                            if (value != null)
                            {
                                invocationInfo.MethodInfo.Invoke(dataReceiver, new[] {key, value});
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Store metadata for given path ignore filechangetime, always take actual file comtainer 
        /// </summary>
        public long StoreMetadataForOfflineFile(MediaObjectId mediaObjectId, IPropertyContainer propertiesToStore)
        {
            // DateTime.MinValue leaves the record without a modification time, and
            // GmdpStoreOptions.None keeps the file untouched.
            return this.StoreMetadata(null, mediaObjectId, propertiesToStore, DateTime.MinValue, GmdpStoreOptions.None);
        }



        /// <summary>
        /// Stores several records in one range call; each object gets a fresh record holding
        /// exactly the given properties, marked as application-sourced, with its change time in
        /// UTC. Returns the store's change indexes; an empty input returns an empty array without
        /// touching the store.
        /// </summary>
        public IEnumerable<long> StoreMetadataBatch(IDictionary<MediaObjectId, Tuple<IPropertyContainer, DateTime>> metadataContainer, GmdpStoreOptions storeOptions)
        {
            if (metadataContainer == null) throw new ArgumentNullException("metadataContainer");

            if (!metadataContainer.Any())
            {
                return new long[] { };
            }

            // Both file-related options are rejected before anything happens, as this path writes
            // only to the store.
            if (storeOptions.HasFlag(GmdpStoreOptions.KeepFileModificationDate))
                throw new NotImplementedException("GmdpStore.KeepFileModificationDate not yet implemented.");

            if (storeOptions.HasFlag(GmdpStoreOptions.WriteBackToFile))
            {
                throw new NotImplementedException("GmdpStore.WriteBackToFile not supported.");
            }

            // Runs the writer's ForceUpdate before the direct range store, as StoreMetadata does
            // before its own store.
            this.ForceGmdsUpdate();

            var preparedMetadataContainer = new Dictionary<MediaObjectId, IObjectMetadata>();
            foreach (var metadata in metadataContainer)
            {
                MediaObjectId objectId = metadata.Key;
                IPropertyContainer propertiesToStore = metadata.Value.Item1;
                DateTime lastChangeTime = metadata.Value.Item2;

                if (lastChangeTime.Kind == DateTimeKind.Local)
                {
                    lastChangeTime = lastChangeTime.ToUniversalTime();
                }

                IObjectMetadata objectMetadata = globalMetadataStore.CreateEmptyObjectMetadata();
                foreach (var key in propertiesToStore.PropertyList)
                {
                    object genericObject = propertiesToStore.GetGenericObject(key);
                    objectMetadata.GeneralMetadata.SetObject(key, genericObject);
                    objectMetadata.ExtractionInfo.SetPropertySourceType(key, PropertySource.Application);
                }

                // MinValue stands for an unknown time; the record's modification time is then left
                // as created.
                if (lastChangeTime != DateTime.MinValue)
                {
                    objectMetadata.ExtractionInfo.FileModificationTime = lastChangeTime;
                }
                // IsStoring marks the record as an explicit store, as StoreMetadata and
                // DeleteMetadataProperties also do.
                objectMetadata.ExtractionInfo.IsStoring = true;

                // The prepared dictionary uses the default comparer for MediaObjectId; an id it
                // already holds raises GlobalMetadataProviderException before anything is stored.
                if (preparedMetadataContainer.ContainsKey(objectId))
                {
                    throw new GlobalMetadataProviderException("Duplicated MediaObjectId is not allow in mediaObjectIds");
                }

                preparedMetadataContainer.Add(objectId, objectMetadata);
            }

            return this.globalMetadataStore.StoreRange(preparedMetadataContainer);

        }

        /// <summary>
        /// Shared implementation of the public store overloads: validate, resolve the id, build a
        /// record from the properties, optionally write writable ones into the file through the
        /// data services, record the resulting modification time, store the record and clear
        /// dependent properties. Returns the change index given by the store.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private long StoreMetadata(IMediaPath mediaPath, MediaObjectId mediaObjectId, IPropertyContainer propertiesToStore, DateTime lastChangeTime, GmdpStoreOptions flags)
        {
            long result = InvalidChangeSet;
            {
                // At least one identifier is required; when both are given the id is used as is,
                // and the path serves only for writing to the file.
                if (mediaObjectId == null && mediaPath == null)
                {
                    throw new ArgumentException("One of mediaPath and mediaObjectId must not be null.");
                }
                
                if (propertiesToStore == null) throw new ArgumentNullException("propertiesToStore");
                // Rejects a container holding one half of an inseparable pair without its mate,
                // before any file or store access.
                CheckUnallowedStoring(propertiesToStore);

                if (mediaObjectId == null)
                {
                    mediaObjectId = pathMapper.GetObjectId(mediaPath);
                }
            }

            ForceGmdsUpdate();

            IObjectMetadata currentMetadata = this.globalMetadataStore.CreateEmptyObjectMetadata();

            if (lastChangeTime.Kind == DateTimeKind.Local)
            {
                lastChangeTime = lastChangeTime.ToUniversalTime();
            }
            
            // Writing to the file needs both a writable property among those stored and the
            // WriteBackToFile flag; for example, storing only non-writable keys with the flag set
            // touches only the store.
            bool writeToFile = propertiesToStore.PropertyList.Intersect(PropertyKeyFactory.WritableProperties).Any() && flags.HasFlag(GmdpStoreOptions.WriteBackToFile);

            // if writeToFile we need the media path
            if (writeToFile && mediaPath == null)
            {
                // The file can only be reached through its path, so it is looked up from the id
                // when only the id was given.
                mediaPath = pathMapper.GetPathToObject(mediaObjectId);
            }
            
            Uri uri = null;
            try
            {
                // A UriFormatException leaves uri null instead of failing the whole store.
                uri = writeToFile ? mediaPath.FindUriRealFileName() : null;
            }
            catch (UriFormatException)
            {
                // No-Op.
                // Might happen when importing resources on a NAS that is currently not available
            }

            INMDSGetObjectMetaData dataServicesRead = writeToFile ? UriAccessFactory.OpenUriAs<INMDSGetObjectMetaData>(uri) : null;
            // The write interface is the same COM object cast to INMDSSetObjectMetaData2, which is
            // why only dataServicesRead is released in finally.
            INMDSSetObjectMetaData2 dataServicesWrite = writeToFile ? dataServicesRead as INMDSSetObjectMetaData2 : null;
            INMFMediaObjectMetaData container = null;
            INMFPropertyContainer generalMetadata = null;
            INMFPropertyValueTypeRegistry typeRegistry = null;

            try
            {

                // Without both interfaces generalMetadata stays null, so no property is written
                // into the file, but the record is still stored below.
                if (dataServicesRead != null && dataServicesWrite != null)
                {
                    // The file's current metadata is loaded so changed properties are set into it
                    // and the whole container is written back.
                    container = dataServicesRead.GetObjectMetaData(136);

                    
                    generalMetadata = container.GetGeneralMetaData();
                    // The type registry is handed to StorePropertyInINMCFPropertyContainer with
                    // the container when values are set.
                    typeRegistry = generalMetadata.GetPropertyValueTypeRegistry();
                }

                bool writeGeneralData = false;

                foreach (IPropertyKey key in propertiesToStore.PropertyList)
                {
                    PropertySource source = PropertySource.Application;

                    object value = propertiesToStore.GetGenericObject(key);

                    // Only keys in WritableProperties that StorePropertyInINMCFPropertyContainer
                    // accepts are written to the file and get source Gmdp; all others are stored
                    // with source Application.
                    if (writeToFile && PropertyKeyFactory.WritableProperties.Contains(key))
                    {
                        string legacyId = key.LegacyId;
                        if (!string.IsNullOrEmpty(legacyId) && generalMetadata != null && StorePropertyInINMCFPropertyContainer(legacyId, value, generalMetadata, typeRegistry))
                        {
                            writeGeneralData = true;

                            source = PropertySource.Gmdp;
                        }
                    }

                    currentMetadata.GeneralMetadata.SetObject(key, value);
                    currentMetadata.ExtractionInfo.SetPropertySourceType(key, source);
                }

                if (writeGeneralData)
                {
                    // A copy by ticks; WriteMetadataToFile replaces it with the file's new write
                    // time when it can read one.
                    var tempFileTime = new DateTime(lastChangeTime.Ticks);

                    WriteMetadataToFile(
                        propertiesToStore,
                        ref tempFileTime,
                        currentMetadata,
                        mediaPath,
                        dataServicesWrite,
                        container);

                    // Normally the record takes the file's write time after the write, so it
                    // matches the changed file. With KeepFileModificationDate the file's last
                    // write time is set back to lastChangeTime instead, for local and UNC paths
                    // only; an IOException there is ignored.
                    if (!flags.HasFlag(GmdpStoreOptions.KeepFileModificationDate))
                    {
                        lastChangeTime = tempFileTime;
                    }
                    else if (uri.IsFile || uri.IsUnc)
                    {
                        try
                        {
                            File.SetLastWriteTimeUtc(uri.LocalPath, lastChangeTime);
                        }
                        catch (IOException)
                        {
                            // Refuse to set time
                        }
                    }
                }

                // MinValue, as used for offline files, leaves the record without a modification
                // time.
                if (lastChangeTime != DateTime.MinValue)
                {
                    currentMetadata.ExtractionInfo.FileModificationTime = lastChangeTime;
                }

                currentMetadata.ExtractionInfo.IsStoring = true;
                result = this.globalMetadataStore.Store(mediaObjectId, currentMetadata);
                // Runs after the main store, so dependent keys of the stored properties are
                // cleared in a separate delete.
                HandleDependentProperties(mediaObjectId, propertiesToStore);

            }
            finally
            {
                // COM objects are released whether or not writing succeeded; dataServicesWrite
                // shares its object with dataServicesRead and is not released on its own here.
                if (typeRegistry != null)
                {
                    Marshal.ReleaseComObject(typeRegistry);
                }

                if (container != null)
                {
                    Marshal.ReleaseComObject(container);
                }

                if (generalMetadata != null)
                {
                    Marshal.ReleaseComObject(generalMetadata);
                }

                if (dataServicesRead != null)
                {
                    Marshal.ReleaseComObject(dataServicesRead);
                }
            }

            return result;
        }

        /// <summary>
        /// Id-based store; the caller's flags decide about writing back to the file.
        /// </summary>
        public long StoreMetadata(MediaObjectId mediaObjectId, IPropertyContainer propertiesToStore, DateTime lastChangeTime, GmdpStoreOptions flags)
        {
            return StoreMetadata(null, mediaObjectId, propertiesToStore, lastChangeTime, flags);
        }

        /// <summary>
        /// Path-based store that asks for write-back; whether the file is written still depends on
        /// a writable property being among those stored.
        /// </summary>
        public long StoreMetadata(IMediaPath mediaPath, IPropertyContainer propertiesToStore, DateTime lastChangeTime)
        {
            return StoreMetadata(mediaPath, null, propertiesToStore, lastChangeTime, GmdpStoreOptions.WriteBackToFile);
        }

        /// <summary>
        /// Removes properties from the store and, when any is writable and WriteBackToFile is set,
        /// from the file too. Returns the store's change index, or InvalidChangeSet when the list
        /// is empty.
        /// </summary>
        public long DeleteMetadataProperties(MediaObjectId mediaObjectId, IEnumerable<IPropertyKey> propertiesToDelete, DateTime lastChangeTime, GmdpStoreOptions options)
        {
            if (mediaObjectId == null) throw new ArgumentNullException("mediaObjectId");
            if (propertiesToDelete == null) throw new ArgumentNullException("propertiesToDelete");


            if (!propertiesToDelete.Any())
            {
                return InvalidChangeSet;
            }

            // Once the file is touched, every key in the list is removed from the file container,
            // not only the writable ones.
            if (propertiesToDelete.Intersect(PropertyKeyFactory.WritableProperties).Any()
                && options.HasFlag(GmdpStoreOptions.WriteBackToFile))
            {
                INMDSGetObjectMetaData dataServicesRead = null;
                INMDSSetObjectMetaData2 dataServicesWrite = null;
                NMCoFoundationLib.INMCFMediaObjectMetaData container = null;
                try
                {
                    IMediaPath file = pathMapper.GetPathToObject(mediaObjectId);
                    Uri uri = file.FindUri();
                    dataServicesRead = UriAccessFactory.OpenUriAs<INMDSGetObjectMetaData>(uri);
                    dataServicesWrite = dataServicesRead as INMDSSetObjectMetaData2;
                    if (dataServicesRead != null && dataServicesWrite != null)
                    {
                        container = dataServicesRead.GetObjectMetaData(136);
                        if (container != null)
                        {
                            RemoveProperties(container, propertiesToDelete);
                            // Writes the reduced container back with the same flag value
                            // WriteMetadataToFile uses.
                            dataServicesWrite.SetObjectMetaData(25, container);
                            if (!options.HasFlag(GmdpStoreOptions.KeepFileModificationDate))
                            {
                                // The file's new write time becomes the record's time, so the
                                // store entry matches the changed file.
                                lastChangeTime = file.TryGetLastWriteTimeUtc();
                            }
                            else if (uri.IsFile || uri.IsUnc)
                            {
                                try
                                {
                                    File.SetLastWriteTimeUtc(uri.LocalPath, lastChangeTime);
                                }
                                catch (IOException)
                                {
                                    // Refuse to set time
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (container != null)
                    {
                        Marshal.ReleaseComObject(container);
                    }
                    if (dataServicesWrite != null)
                    {
                        Marshal.ReleaseComObject(dataServicesWrite);
                    }
                    if (dataServicesRead != null)
                    {
                        Marshal.ReleaseComObject(dataServicesRead);
                    }
                }
            }

            // The delete record lists each key with a placeholder Int32 0 and marks it attempted,
            // so IsKeyNeededToExtract does not extract it again later.
            IObjectMetadata targetMetadata = globalMetadataStore.CreateEmptyObjectMetadata();
            foreach (IPropertyKey key in propertiesToDelete)
            {
                targetMetadata.GeneralMetadata.SetInt32(key, 0);
                targetMetadata.ExtractionInfo.SetHasPropertyBeenTriedToExtract(key);
            }

            if (lastChangeTime != DateTime.MinValue)
            {
                targetMetadata.ExtractionInfo.FileModificationTime = lastChangeTime;
            }
            targetMetadata.ExtractionInfo.IsStoring = true;

            return globalMetadataStore.DeleteMetadata(mediaObjectId, targetMetadata);
        }

        /// <summary>
        /// COM form of DeleteMetadataProperties; OfType drops elements that are not IPropertyKey.
        /// </summary>
        long ComGlobalMetadataProvider.DeleteMetadataProperties(MediaObjectId mediaObjectId, IEnumerable propertiesToDelete, DateTime lastChangeTime, GmdpStoreOptions options)
        {
            return ((IGlobalMetadataProvider)this).DeleteMetadataProperties(mediaObjectId, propertiesToDelete.OfType<IPropertyKey>(), lastChangeTime, options);
        }

        /// <summary>
        /// Sets each key's legacy id to null in the source's general container, which the caller
        /// then writes back to the file.
        /// </summary>
        private static void RemoveProperties(INMFMediaObjectMetaData source, IEnumerable<IPropertyKey> propertiesToDelete)
        {
            List<string> toDelete = propertiesToDelete.Select(key => key.LegacyId).ToList();

            IMFMediaObjectMetaDataFactory containerFactory = null;
            INMFPropertyContainer propContainer = null;

            try
            {
                containerFactory = new NMFMediaObjectMetaDataFactory();
                containerFactory.CreateContainer();

                propContainer = source.GetGeneralMetaData();

                // Remove the requested properties from the container
                foreach (string legacyId in toDelete)
                {
                    propContainer.SetProperty(legacyId, null);
                }
            }
            finally
            {
                if (containerFactory != null)
                {
                    Marshal.ReleaseComObject(containerFactory);
                }
                if (propContainer != null)
                {
                    Marshal.ReleaseComObject(propContainer);
                }
            }
        }

        /// <summary>
        /// After a store, clears properties that depend on the stored ones. Each stored key with an
        /// entry in DependentProperties puts its dependent into a delete record as an empty string
        /// marked attempted, and the record goes to DeleteMetadata. Nothing is sent when no stored
        /// key has a dependent.
        /// </summary>
        private void HandleDependentProperties(MediaObjectId objectId, IPropertyContainer propertiesToStore)
        {
            IObjectMetadata targetMetadata = globalMetadataStore.CreateEmptyObjectMetadata();
            IPropertyContainer targetProperties = targetMetadata.GeneralMetadata;
            bool hasAnyToDelete = false;

            foreach (IPropertyKey key in propertiesToStore.PropertyList)
            {
                IPropertyKey dependent;
                if (PropertyKeyFactory.DependentProperties.TryGetValue(key, out dependent))
                {
                    targetProperties.SetObject(dependent, string.Empty);
                    hasAnyToDelete = true;

                    targetMetadata.ExtractionInfo.SetHasPropertyBeenTriedToExtract(dependent);
                }
            }

            if (hasAnyToDelete)
            {
                globalMetadataStore.DeleteMetadata(objectId, targetMetadata);
            }
        }

        /// <summary>
        /// For example, if InseparableProperties maps key A to key B, storing A without B throws,
        /// while storing both passes; keys without an entry are not affected.
        /// </summary>
        private static void CheckUnallowedStoring(IPropertyContainer propertiesToStore)
        {
            foreach (IPropertyKey inseparable in propertiesToStore.PropertyList)
            {
                IPropertyKey mate;
                if (PropertyKeyFactory.InseparableProperties.TryGetValue(inseparable, out mate)
                    && !propertiesToStore.HasProperty(mate))
                {
                    var message = string.Format(
                        CultureInfo.InvariantCulture,
                        "Cannot store {0} alone. You must store {1} at the same time.",
                        inseparable,
                        mate);
                    throw new GlobalMetadataProviderException(message);
                }
            }
        }


        /// <summary>
        /// Writes the prepared container into the file, then adjusts property sources and the
        /// modification time. Sharing-violation and access-denied errors from the write are ignored
        /// and leave no not-written list, so every property is marked application-sourced. Other
        /// COM errors end the method without changing the time, and non-COM errors propagate.
        /// </summary>
        private static void WriteMetadataToFile(
            IPropertyContainer propertiesToStore, 
            ref DateTime lastChangeTime, 
            IObjectMetadata objectMetadata,
            IMediaPath mediaPath,
            INMDSSetObjectMetaData2 setObjectMetadata,
            INMFMediaObjectMetaData generalMetadata)
        {
            // NOTE: nothing is done intentionally to delete metadata in file for null values

            try
            {
                INMFConstStringList notWritten = null;
                try
                {
                    notWritten = setObjectMetadata.SetObjectMetaData(25, generalMetadata);
                }
                catch (FileLoadException ex)
                {
                    if (!ex.Message.Contains("0x80070020")) // SHARING_VIOLATION
                    {
                        throw;
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    if (!ex.Message.Contains("0x80070005")) // ACCESS_DENIED
                    {
                        throw;
                    }
                }

                // Runs even when the write was refused, so the property sources reflect what
                // actually reached the file.
                HandleNotWrittenProperties(propertiesToStore, objectMetadata, notWritten);

                // A MinValue result means the time could not be read; the caller's time is then
                // kept.
                var modTime = mediaPath.TryGetLastWriteTimeUtc();
                if (modTime != DateTime.MinValue)
                {
                    lastChangeTime = modTime;
                }
            }
            catch (Exception ex)
            {
                if (!ex.IsComException())
                {
                    throw;
                }
            }
        }


        /// <summary>
        /// Properties set into the container start with source Gmdp; this downgrades to Application
        /// every property that did not reach the file: all of them when no list came back,
        /// otherwise the listed ones, and every non-writable one in any case.
        /// </summary>
        private static void HandleNotWrittenProperties(IPropertyContainer propertiesToStore, IObjectMetadata objectMetadata, INMFConstStringList notWritten)
        {
            if (notWritten == null)
            {
                // No information about failure of writing properties to metadata is available
                foreach (IPropertyKey key in propertiesToStore.PropertyList)
                {
                    objectMetadata.ExtractionInfo.SetPropertySourceType(key, PropertySource.Application);
                }
            }
            else
            {
                INMFStringEnumerator notWrittenEnum = notWritten.GetEnumerator();
                if (notWrittenEnum != null)
                {
                    while (notWrittenEnum.MoveNext())
                    {
                        // Legacy names from the list are mapped back to keys among those being
                        // stored; a name that maps to none of them changes nothing.
                        IPropertyKey notWrittenKey = PropertyKeyFactory.TryCreateFromLegacyId(notWrittenEnum.GetCurrent(), propertiesToStore.PropertyList, ExtractionLevel.Normal);
                        if (propertiesToStore.PropertyList.Contains(notWrittenKey))
                        {
                            objectMetadata.ExtractionInfo.SetPropertySourceType(notWrittenKey, PropertySource.Application);
                        }
                    }
                }
            }

            // Now check all non writable properties
            foreach (IPropertyKey key in propertiesToStore.PropertyList)
            {
                if (!PropertyKeyFactory.WritableProperties.Contains(key))
                {
                    objectMetadata.ExtractionInfo.SetPropertySourceType(key, PropertySource.Application);
                }
            }
        }


        #region media object management

        /// <summary>
        /// Folders are renamed only in the path mapper and return InvalidChangeSet; for files, the
        /// mapper's id change is applied to the store and its change index returned. Renaming a
        /// folder into a file or the reverse throws ArgumentException.
        /// </summary>
        public long Rename(IMediaPath oldPath, IMediaPath newPath)
        {
            long result = InvalidChangeSet;

            if (oldPath == null) throw new ArgumentNullException("oldPath");
            if (newPath == null) throw new ArgumentNullException("newPath");
            if (oldPath.IsDirectory)
            {
                if (newPath.IsDirectory)
                {
                    pathMapper.RenameFolder(oldPath, newPath);
                }
                else
                {
                    throw new ArgumentException("Rename - cannot change folder to file.");
                }
            }
            else
            {
                if (!newPath.IsDirectory)
                {
                    IMediaObjectIdChange change = pathMapper.Rename(oldPath, newPath);
                    result = globalMetadataStore.ApplyChange(change.OldValue, change.NewValue);
                }
                else
                {
                    throw new ArgumentException("Rename - cannot change file to folder.");
                }
            }

            return result;
        }

        /// <summary>
        /// Same shape as Rename, using the path mapper's move operations.
        /// </summary>
        public long Move(IMediaPath oldPath, IMediaPath newPath)
        {
            long result = InvalidChangeSet;
            if (oldPath == null) throw new ArgumentNullException("oldPath");
            if (newPath == null) throw new ArgumentNullException("newPath");

            if (oldPath.IsDirectory)
            {
                if (newPath.IsDirectory)
                {
                    pathMapper.MoveFolder(oldPath, newPath);
                }
                else
                {
                    throw new ArgumentException("Move - cannot change folder to file.");
                }
            }
            else
            {
                if (!newPath.IsDirectory)
                {
                    IMediaObjectIdChange change = pathMapper.Move(oldPath, newPath);
                    result = globalMetadataStore.ApplyChange(change.OldValue, change.NewValue);
                }
                else
                {
                    throw new ArgumentException("Move - cannot change file to folder.");
                }
            }

            return result;
        }

        /// <summary>
        /// Folders are removed only from the path mapper, returning InvalidChangeSet; for a file,
        /// its metadata record is deleted from the store and the change index returned.
        /// </summary>
        public long Delete(IMediaPath mediaPath)
        {
            long result = InvalidChangeSet;
            if (mediaPath == null) throw new ArgumentNullException("mediaPath");

            if (mediaPath.IsDirectory)
            {
                pathMapper.DeleteFolder(mediaPath);
            }
            else
            {
                MediaObjectId objectId = pathMapper.GetObjectId(mediaPath);
                result = globalMetadataStore.Delete(objectId);
            }

            return result;
        }

        /// <summary>
        /// Removes the volume from the path mapper, then deletes the given objects from the store;
        /// the caller supplies the objects rather than having them derived from the volume.
        /// </summary>
        public void DeleteVolume(IMediaPath pathVolume, IEnumerable<MediaObjectId> mediaObjectIds)
        {
            if (pathVolume == null) throw new ArgumentNullException("pathVolume");
            if (mediaObjectIds == null) throw new ArgumentNullException("mediaObjectIds");
            pathMapper.DeleteVolume(pathVolume);
            globalMetadataStore.DeleteMediaObjects(mediaObjectIds, true);
        }

        /// <summary>
        /// Notifies the out-of-process host first, then returns the store's own answer.
        /// </summary>
        public bool LicenseHasChanged()
        {
            OutOfProcess.Default.LicenseHasChanged();
            return globalMetadataStore.LicenseHasChanged();
        }
        #endregion media object management

        #region external library and out of proccess wrapper
        /// <summary>
        /// Delete all given mediaPaths and their preview image meta data.
        /// Note: this will _not_ delete any child media metadata.
        /// </summary>
        /// <param name="mediaPaths">The MediaPaths to delete.</param>
        /// <returns>The changeIndexes these changes received</returns>
        IEnumerable ComGlobalMetadataProvider.DeleteRange(IEnumerable mediaPaths)
        {
            // Cast throws InvalidCastException on any element that is not an IMediaPath, unlike
            // the OfType filtering in the other COM members.
            return ((IGlobalMetadataProvider)this).DeleteRange(mediaPaths.Cast<IMediaPath>());
        }

        public IEnumerable<long>DeleteRange(IEnumerable<IMediaPath> mediaPaths)
        {
            if (mediaPaths == null) throw new ArgumentNullException("mediaPaths");
            // Files and folders alike go to the store delete in one call; folders are then also
            // removed from the path mapper.
            IEnumerable<long> changeIndexes = globalMetadataStore.DeleteRange(pathMapper.GetObjectIds(mediaPaths));

            // Folders are handled separately
            foreach (var mediaPath in mediaPaths)
            {
                if (mediaPath.IsDirectory)
                {
                    pathMapper.DeleteFolder(mediaPath);
                }
            }
            return changeIndexes;
        }

        long ComGlobalMetadataProvider.LastChangeMetadataIndex
        {
            get
            {
                return ((IGlobalMetadataProvider)this).LastChangeMetadataIndex;
            }
        }

        public long LastChangeMetadataIndex
        {
            get
            {
                return this.globalMetadataStore.LastChangeIndex;
            }
        }






        /// <summary>
        /// Materializes the lazy result into a Dictionary for COM; two results with the same
        /// OwnerId make Add throw ArgumentException, and input elements of the wrong type make Cast
        /// throw InvalidCastException.
        /// </summary>
        IDictionary ComGlobalMetadataProvider.GetChangedMetadata(long start, long end, IEnumerable keySet, IEnumerable parameters)
        {
            IEnumerable<KeyValuePair<object, IObjectMetadata>> changedMetadata = this.GetChangedMetadata(start, end, keySet.Cast<IPropertyKey>(), parameters.Cast<IMetadataParameter>());
            var result = new Dictionary<object, IObjectMetadata>();
            foreach (KeyValuePair<object, IObjectMetadata> kvp in changedMetadata)
            {
                result.Add(kvp.Key, kvp.Value);
            }
            return result;
        }


        

        public IEnumerable<MediaObjectId> GetChangedObjectIds(long start, long end)
        {
            return this.globalMetadataStore.GetChangedObjectIds(start, end);
        }


        /// <summary>
        /// Iterator: nothing runs until the caller enumerates. Each parameter whose id changed
        /// between start and end gets its stored metadata at the parameter's change time. count
        /// stops the scan once as many parameters as changed ids have matched; for example, with 3
        /// changed ids enumeration ends after the third matching parameter even if more follow.
        /// </summary>
        public IEnumerable<KeyValuePair<object, IObjectMetadata>> GetChangedMetadata(long start, long end, IEnumerable<IPropertyKey> keySet, IEnumerable<IMetadataParameter> parameters)
        {
            IEnumerable<MediaObjectId> updateIds = this.globalMetadataStore.GetChangedObjectIds(start, end);
            var count = updateIds != null ? updateIds.Count() : 0;

            if (count > 0)
            {
                foreach (IMetadataParameter parameter in parameters)
                {
                    if (count == 0)
                    {
                        break;
                    }

                    MediaObjectId mediaObjectId = parameter.MediaObjectId;
                    if (updateIds.Contains(mediaObjectId))
                    {
                        IObjectMetadata data = this.globalMetadataStore.GetMetadata(mediaObjectId, parameter.FileChangeTime, keySet);
                        count--;
                        // Matched records that are missing or empty still count towards count but
                        // yield nothing.
                        if (data != null && !data.IsEmpty)
                        {
                            yield return new KeyValuePair<object, IObjectMetadata>(parameter.OwnerId, data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Configuration values live in the store; these members pass them through unchanged.
        /// </summary>
        public string GetConfiguration(string key)
        {
                return this.globalMetadataStore.GetConfiguration(key);
        }

        public void SetConfiguration(string key, string value)
        {
                this.globalMetadataStore.SetConfiguration(key, value);
        }

        string ComGlobalMetadataProvider.GetConfiguration(string key)
        {
            return this.globalMetadataStore.GetConfiguration(key);
        }

        void ComGlobalMetadataProvider.SetConfiguration(string key, string value)
        {
            this.globalMetadataStore.SetConfiguration(key, value);
        }




        /// <summary>
        /// This Method retrieves all changes from between the given start and end indexes and compares them to witch PathObjects 
        /// these changes belong. 
        /// </summary>
        /// <param name="start">The start index</param>
        /// <param name="end">The end index</param>
        /// <param name="parameters">Contains the pathobjects from witch we want to look up the changes</param>
        /// <returns>Retrieves a Enumeration of 3-tuple, containing the old path, the new path and the previously set Owner ID. The Owner ID is 
        /// identical with to the objectId-member value of each IMedatadaParamter object from the parameters IEnumeration.</returns>
        public IEnumerable<IMovedFileInfo> GetMovedMediaFiles(long start, long end, IEnumerable<IMetadataParameter> parameters)
        {

            // The path mapper's id changes in the range; each is paired below with the current
            // path of its old id.
            IEnumerable<IMediaObjectIdChange> updateMediaObjects = this.pathMapper.GetChangesBetweenIndexes(start, end);
            var count = updateMediaObjects != null ? updateMediaObjects.Count() : 0;

            if (count > 0)
            {
                // pair each change with the old path of its object
                IEnumerable<KeyValuePair<IMediaPath, IMediaObjectIdChange>> changes = updateMediaObjects.ToArray().Select(change =>
                                                                              new KeyValuePair
                                                                                  <IMediaPath,
                                                                                  IMediaObjectIdChange>(
                                                                                  pathMapper.GetPathToObject(
                                                                                      change.OldValue),
                                                                                  change));

                // The pairing is a lazy Select, so the old paths are looked up again each time a
                // parameter scans the changes; for each parameter the first change whose old path
                // matches its path with MatchingScore.Full is used.
                foreach (IMetadataParameter parameter in parameters)
                {
                    if (count == 0)
                    {
                        yield break;
                    }

                    KeyValuePair<IMediaPath, IMediaObjectIdChange> mediaObjectChangeKeyValue = changes
                        .Where(changeKeyValue => changeKeyValue.Key != null && 
                                                 changeKeyValue.Key.CompareTo(parameter.MediaPath) == MatchingScore.Full)
                        .FirstOrDefault();
                    

                    // A default KeyValuePair has a null key, which marks that no change matched
                    // this parameter.
                    if (mediaObjectChangeKeyValue.Key != null)
                    {
                        IMediaPath retrievedOldPath;
                        IMediaPath retrievedNewPath;

                        count--;
                        retrievedOldPath = pathMapper.GetPathToObject(mediaObjectChangeKeyValue.Value.OldValue);
                        retrievedNewPath = pathMapper.GetPathToObject(mediaObjectChangeKeyValue.Value.NewValue);

                        // Both paths are resolved from the mapper again; a change whose old or new
                        // id no longer resolves yields nothing but has already been counted.
                        if (retrievedOldPath != null && retrievedNewPath != null)
                        {
                            yield return new MovedFileInfo(retrievedOldPath, retrievedNewPath, parameter.OwnerId);
                        }
                    }
                }
            }
        }



        public long LastChangePathMapperIndex
        {
            get
            {
                return this.pathMapper.LastChangeIndex;
            }
        }

        long ComGlobalMetadataProvider.LastChangePathMapperIndex
        {
            get { return ((IGlobalMetadataProvider)this).LastChangePathMapperIndex; }
        }

        /// <summary>
        /// Returns the store's changed ids directly as a non-generic sequence.
        /// </summary>
        IEnumerable ComGlobalMetadataProvider.GetChangedObjectIds(long start, long end)
        {
            return this.globalMetadataStore.GetChangedObjectIds(start, end);
        }

        IEnumerable ComGlobalMetadataProvider.GetMovedMediaFiles(long start, long end, IEnumerable parameters)
        {
            // The direct cast requires the COM caller to pass a sequence that already is
            // IEnumerable<IMetadataParameter>; anything else throws InvalidCastException.
            return this.GetMovedMediaFiles(start, end, (IEnumerable<IMetadataParameter>)parameters);
        }
        #endregion

        #region ITestGlobalMetadataProvider

        /// <summary>
        /// Test reset: clears the path mapper's database through its test interface and deletes the
        /// store file in the shared data directory. The cast throws if the path mapper does not
        /// implement ITestObjectIdPathMapper, while errors deleting the file are swallowed.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We do not care about any problems here as errors do not break the testability")]
        public void Cleanup()
        {
            ((ITestObjectIdPathMapper)pathMapper).ClearDatabase();

            string filePath = Path.Combine(DefaultSettings.BaseDirectoryForSharedData, "smm_gmds.db");
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception)
            {
                // only care for testing
            }
        }
        #endregion

        #region object handling
        /// <summary>
        /// Gets the object id for the given path.
        /// </summary>
        public MediaObjectId GetObjectId(IMediaPath path)
        {
            return this.pathMapper.GetObjectId(path);
        }

        /// <summary>
        /// Extracts straight from the file without reading or writing the store. A missing file
        /// gives an empty record; keys with PredefinedPropertyKey.NotSpecified are dropped, so
        /// neither the data services nor the adders see custom keys here.
        /// </summary>
        public IObjectMetadata ExtractMetadata(IMediaPath mediaPath, IEnumerable<IPropertyKey> keySet, DateTime lastChangeTime)
        {
            if (mediaPath == null)
            {
                throw new ArgumentNullException("mediaPath");
            }

            if (!mediaPath.IsExisting())
            {
                return globalMetadataStore.CreateEmptyObjectMetadata();
            }

            Uri itemUri = mediaPath.FindUri();
            var retrievableProperties = keySet.Where(key => key.Key != PredefinedPropertyKey.NotSpecified);

            IObjectMetadata targetMetadata = RetrieveMetadata(itemUri, lastChangeTime, globalMetadataStore.CreateEmptyObjectMetadata(), retrievableProperties);
            RetrieveAdderMetadata(mediaPath, targetMetadata, retrievableProperties);

            return targetMetadata;
        }

        /// <summary>
        /// Reads only the store and does not extract; an unknown file yields an empty record
        /// stamped with lastChangeTime, as GetMetadataInternal does.
        /// </summary>
        public IObjectMetadata GetMetadataDoNotExtract(IMediaPath mediaPath, IEnumerable<IPropertyKey> keySet, DateTime lastChangeTime)
        {
            if (mediaPath == null)
            {
                throw new ArgumentNullException("mediaPath");
            }

            MediaObjectId objectId = this.pathMapper.GetObjectId(mediaPath);
            IObjectMetadata md = this.globalMetadataStore.GetMetadata(objectId, lastChangeTime, keySet);
            if (md == null)
            {
                md = this.globalMetadataStore.CreateEmptyObjectMetadata();
                md.ExtractionInfo.FileModificationTime = lastChangeTime;
            }

            return md;
        }

        #endregion

        #region custom metadata handling

        /// <summary>
        /// Stores metadata in our gmds only. It is not written in the actual file backing-store.
        /// Alternatively, it can be carried out asynchronously if mode is set SyncAsync (Fire & Forget)! 
        /// </summary>
        public void WriteToGmds(IMediaPath mediaPath, IPropertyKey key, object data, DateTime lastChangeTime, GmdsUpdate mode = GmdsUpdate.NewThread)
        {
            // Path and data must be non-null; the key itself is not checked here.
            if (mediaPath == null) throw new ArgumentNullException("mediaPath");
            if (data == null) throw new ArgumentNullException("data");

            MediaObjectId objectId = pathMapper.GetObjectId(mediaPath);

            // A one-property record marked as coming from Gmdp, with the caller's change time as
            // given, without UTC conversion.
            IObjectMetadata objectMetadata = this.globalMetadataStore.CreateEmptyObjectMetadata();
            objectMetadata.GeneralMetadata.SetObject(key, data);
            objectMetadata.ExtractionInfo.SetPropertySourceType(key, PropertySource.Gmdp);
            objectMetadata.ExtractionInfo.FileModificationTime = lastChangeTime;

            // NewThread stores directly in the store and SyncAsync queues through gmdsWriter; any
            // other mode stores nothing.
            switch (mode)
            {
                case GmdsUpdate.NewThread:
                    globalMetadataStore.Store(objectId, objectMetadata);
                    break;
                case GmdsUpdate.SyncAsync:
                    gmdsWriter.Store(objectId, objectMetadata);
                    break;
            }
        }
        #endregion custom metadata handling

        #region face handling

        /// <summary>
        /// Face creation is not supported; always returns null.
        /// </summary>
        public MediaObjectId CreateFace(IMediaPath mediaPath, int left, int top, int width, int height)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Generic holder that DefaultValue instantiates to read default(T) for a type known only
        /// at run time.
        /// </summary>
        private class DefaultValueProvider<T>
        {
            public static object Value
            {
                get
                {
                    return default(T);
                }
            }
        }

    }
}
