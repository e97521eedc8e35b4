using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ellemex.Framework.SmmContracts;
using Ellemex.Framework.Toolkit;

namespace Ellemex.Framework.GlobalMetadataStore
{
    /// <summary>
    /// Collects stores and writes them to the store together, at the latest a threshold of
    /// milliseconds after the first one came in, or at once on ForceUpdate. It keeps the change
    /// indexes of its writes until they are cleared.
    /// </summary>
    internal class GmdsWriter : IGlobalMetadataStoreWriter, IDisposable
    {
        private readonly GlobalMetadataStoreCore store;
        private readonly int threshold;
        private readonly object syncRoot = new object();
        private readonly Dictionary<MediaObjectId, IObjectMetadata> pending = new Dictionary<MediaObjectId, IObjectMetadata>();
        private readonly List<long> changeIndexes = new List<long>();
        private Timer timer;

        internal GmdsWriter(GlobalMetadataStoreCore store, int threshold)
        {
            this.store = store;
            this.threshold = threshold;
        }

        /// <summary>
        /// Queues the metadata; a later store of the same object is combined into the queued one.
        /// </summary>
        public void Store(MediaObjectId objectId, IObjectMetadata metadata)
        {
            if (objectId == null)
            {
                throw new ArgumentNullException("objectId");
            }

            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }

            lock (syncRoot)
            {
                IObjectMetadata queued;
                if (pending.TryGetValue(objectId, out queued))
                {
                    queued.Combine(metadata);
                }
                else
                {
                    pending.Add(objectId, metadata.Clone());
                }

                if (timer == null)
                {
                    timer = new Timer(OnTimer, null, threshold, Timeout.Infinite);
                }
            }
        }

        public void ForceUpdate()
        {
            Dictionary<MediaObjectId, IObjectMetadata> toWrite;
            lock (syncRoot)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }

                if (pending.Count == 0)
                {
                    return;
                }

                toWrite = new Dictionary<MediaObjectId, IObjectMetadata>(pending);
                pending.Clear();
            }

            IEnumerable<long> indexes = store.StoreRange(toWrite).ToList();
            lock (syncRoot)
            {
                changeIndexes.AddRange(indexes);
            }
        }

        private void OnTimer(object state)
        {
            try
            {
                ForceUpdate();
            }
            catch (GlobalMetadataStoreException ex)
            {
                // The stores stay lost; there is no caller on this thread to hand the failure to.
                Logger.Error("Writing queued metadata failed: " + ex);
            }
            catch (ObjectDisposedException ex)
            {
                Logger.Error("Writing queued metadata failed: " + ex);
            }
        }

        public IEnumerable<long> GetChangeIndexes()
        {
            lock (syncRoot)
            {
                return changeIndexes.ToList();
            }
        }

        public void ClearChangeIndexes()
        {
            lock (syncRoot)
            {
                changeIndexes.Clear();
            }
        }

        public void Dispose()
        {
            ForceUpdate();
        }
    }
}
