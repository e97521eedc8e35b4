/*
 * Holds the metadata of one media object: a general property container, an ordered list of
 * per-stream containers, an extraction info and a database info. Combine and
 * CombinePreferMyStreamMetadata merge another object in by overwriting general values and folding
 * its extraction info into this one; they differ only in when streams are replaced. Clone copies
 * the containers and, unless told not to, the extraction and database info. The explicit
 * IMediaObjectExtractionInfo members forward each call to the held extraction info, so either view
 * of the object reads and writes the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.GlobalMetadataStore
{
    /// <summary>
    /// The metadata of one media object: general properties, one container per stream, the
    /// extraction state and the database state. It is its own extraction info as well.
    /// </summary>
    [Serializable]
    public class ObjectMetadata : IObjectMetadata, IMediaObjectExtractionInfo
    {
        /// <summary>
        /// Not readonly because Clone replaces it on the new instance with a copy of this
        /// container.
        /// </summary>
        private IPropertyContainer generalMetadata = new PropertyContainer();
        private readonly List<IPropertyContainer> streams = new List<IPropertyContainer>();
        /// <summary>
        /// Replaced on the clone in Clone; CombineGeneral and the explicit interface members change
        /// it in place.
        /// </summary>
        private MediaObjectExtractionInfo extractionInfo = new MediaObjectExtractionInfo();
        private MediaObjectDatabaseInfo databaseInfo = new MediaObjectDatabaseInfo();

        public IPropertyContainer GeneralMetadata
        {
            get { return generalMetadata; }
        }

        public int StreamCount
        {
            get { return streams.Count; }
        }

        public IPropertyContainer GetStreamMetadata(int streamNumber)
        {
            // The index is zero-based; one outside 0 to StreamCount-1 makes the list throw
            // ArgumentOutOfRangeException.
            return streams[streamNumber];
        }

        public bool HasStreamMetadata()
        {
            return streams.Count > 0;
        }

        public void AppendStream(IPropertyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            streams.Add(container);
        }

        public void InsertStream(IPropertyContainer streamContainer, int index)
        {
            if (streamContainer == null)
            {
                throw new ArgumentNullException("streamContainer");
            }

            // The index may equal StreamCount, which appends; a larger or negative index throws
            // from the list.
            streams.Insert(index, streamContainer);
        }

        public void RemoveStream(int index)
        {
            streams.RemoveAt(index);
        }

        public void RemoveOtherProperties(IEnumerable<IPropertyKey> keysToLeave)
        {
            // A null list counts as empty. It is built into a list once so the same keys are used
            // for the general container and every stream.
            List<IPropertyKey> leave = (keysToLeave ?? Enumerable.Empty<IPropertyKey>()).ToList();
            generalMetadata.RemoveOtherProperties(leave);
            foreach (IPropertyContainer stream in streams)
            {
                stream.RemoveOtherProperties(leave);
            }
        }

        public IMediaObjectDatabaseInfo DatabaseInfo
        {
            get { return databaseInfo; }
        }

        public IMediaObjectExtractionInfo ExtractionInfo
        {
            get { return extractionInfo; }
        }

        /// <summary>
        /// The values of the second object overwrite those of this one; its streams replace these
        /// streams when it has any.
        /// </summary>
        public void Combine(IObjectMetadata second)
        {
            CombineGeneral(second);
            // A second object without streams keeps these streams; one with streams replaces all
            // of them, so with 3 streams here and 1 there the result has 1.
            if (second != null && second.HasStreamMetadata())
            {
                CopyStreams(second);
            }
        }

        /// <summary>
        /// Like <see cref="Combine"/>, but the streams of the second object are taken only when this
        /// one has none.
        /// </summary>
        public void CombinePreferMyStreamMetadata(IObjectMetadata second)
        {
            CombineGeneral(second);
            // Streams are copied only when this object has none, so existing streams are never
            // replaced, even when the second object has more.
            if (second != null && !HasStreamMetadata())
            {
                CopyStreams(second);
            }
        }

        public IObjectMetadata Clone(IEnumerable<IPropertyKey> keysToCopy = null, bool cloneExtractionAndDatabaseInfo = true)
        {
            // A null key list is passed on as null to each container's Clone.
            List<IPropertyKey> keys = keysToCopy == null ? null : keysToCopy.ToList();
            var clone = new ObjectMetadata();
            clone.generalMetadata = generalMetadata.Clone(keys);
            foreach (IPropertyContainer stream in streams)
            {
                clone.streams.Add(stream.Clone(keys));
            }

            // When false, the clone keeps the fresh extraction and database info from its field
            // initializers.
            if (cloneExtractionAndDatabaseInfo)
            {
                clone.extractionInfo = extractionInfo.Clone();
                // Database info is copied value by value into the clone's own instance rather than
                // shared.
                clone.AdoptDatabaseInfo(databaseInfo);
            }

            return clone;
        }

        public void AdoptDatabaseInfo(IMediaObjectDatabaseInfo databaseInfo)
        {
            if (databaseInfo == null)
            {
                // A null source leaves the current database state as it is.
                return;
            }

            this.databaseInfo.IsDeleted = databaseInfo.IsDeleted;
            this.databaseInfo.LastChangeIndex = databaseInfo.LastChangeIndex;
            this.databaseInfo.IsLimitedByLicense = databaseInfo.IsLimitedByLicense;
        }

        public bool IsEmpty
        {
            // Every stream must be empty too; an object with no streams is judged by its general
            // container alone.
            get { return generalMetadata.IsEmpty && streams.All(s => s.IsEmpty); }
        }

        public bool HasProperty(IPropertyKey key)
        {
            // Looks in the general container first, then in each stream until one has the key.
            return generalMetadata.HasProperty(key) || streams.Any(s => s.HasProperty(key));
        }

        /// <summary>
        /// Cuts every time value down to whole seconds, as it reads back from its string form.
        /// </summary>
        public void CheckFileTimes()
        {
            CheckFileTimes(generalMetadata);
            foreach (IPropertyContainer stream in streams)
            {
                CheckFileTimes(stream);
            }
        }

        private static void CheckFileTimes(IPropertyContainer container)
        {
            foreach (IPropertyKey key in container.PropertyList)
            {
                object value = container.TryGetObject(key);
                if (value is DateTime)
                {
                    var time = (DateTime)value;
                    // Removes the sub-second remainder: with one second being 10,000,000 ticks, a
                    // value of 12,345,678 ticks becomes 10,000,000, and the kind is kept.
                    container.SetObject(key, new DateTime(time.Ticks - (time.Ticks % TimeSpan.TicksPerSecond), time.Kind));
                }
            }
        }

        private void CombineGeneral(IObjectMetadata second)
        {
            if (second == null)
            {
                return;
            }

            foreach (IPropertyKey key in second.GeneralMetadata.PropertyList)
            {
                // Every general property of the second object is set here, overwriting a value
                // under the same key; properties that only this object has are kept.
                generalMetadata.SetObject(key, second.GeneralMetadata.GetGenericObject(key));
            }

            // Only a MediaObjectExtractionInfo can be merged; any other implementation's
            // extraction state is dropped.
            var secondInfo = second.ExtractionInfo as MediaObjectExtractionInfo;
            if (secondInfo != null)
            {
                extractionInfo.Combine(secondInfo);
            }
        }

        private void CopyStreams(IObjectMetadata second)
        {
            // Existing streams are dropped before the copies are added, so none of the old ones
            // survive.
            streams.Clear();
            for (int i = 0; i < second.StreamCount; i++)
            {
                // Each stream is stored through its Clone rather than as the second object's
                // instance.
                streams.Add(second.GetStreamMetadata(i).Clone());
            }
        }

        #region IMediaObjectExtractionInfo

        bool IMediaObjectExtractionInfo.GetHasPropertyBeenTriedToExtract(IPropertyKey key)
        {
            // Each explicit member below delegates to the held extraction info, so ExtractionInfo
            // and a cast of this object to IMediaObjectExtractionInfo see the same values.
            return extractionInfo.GetHasPropertyBeenTriedToExtract(key);
        }

        void IMediaObjectExtractionInfo.SetHasPropertyBeenTriedToExtract(IPropertyKey key)
        {
            extractionInfo.SetHasPropertyBeenTriedToExtract(key);
        }

        void IMediaObjectExtractionInfo.AddHasPropertyBeenTriedToExtract(IMediaObjectExtractionInfo other)
        {
            extractionInfo.AddHasPropertyBeenTriedToExtract(other);
        }

        void IMediaObjectExtractionInfo.ClearHasPropertyBeenTriedToExtract()
        {
            extractionInfo.ClearHasPropertyBeenTriedToExtract();
        }

        PropertySource IMediaObjectExtractionInfo.GetPropertySourceType(IPropertyKey key)
        {
            return extractionInfo.GetPropertySourceType(key);
        }

        void IMediaObjectExtractionInfo.SetPropertySourceType(IPropertyKey key, PropertySource sourceType)
        {
            extractionInfo.SetPropertySourceType(key, sourceType);
        }

        bool IMediaObjectExtractionInfo.IsPoisoned
        {
            get { return extractionInfo.IsPoisoned; }
            set { extractionInfo.IsPoisoned = value; }
        }

        bool IMediaObjectExtractionInfo.IsLimitedByLicense
        {
            get { return extractionInfo.IsLimitedByLicense; }
            set { extractionInfo.IsLimitedByLicense = value; }
        }

        bool IMediaObjectExtractionInfo.IsUsedByOtherProcess
        {
            get { return extractionInfo.IsUsedByOtherProcess; }
            set { extractionInfo.IsUsedByOtherProcess = value; }
        }

        bool IMediaObjectExtractionInfo.IsStoring
        {
            get { return extractionInfo.IsStoring; }
            set { extractionInfo.IsStoring = value; }
        }

        DateTime IMediaObjectExtractionInfo.FileModificationTime
        {
            get { return extractionInfo.FileModificationTime; }
            set { extractionInfo.FileModificationTime = value; }
        }

        long IMediaObjectExtractionInfo.Size
        {
            get { return extractionInfo.Size; }
            set { extractionInfo.Size = value; }
        }

        #endregion
    }
}
