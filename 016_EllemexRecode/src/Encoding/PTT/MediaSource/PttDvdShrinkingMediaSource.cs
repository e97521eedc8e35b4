/*
 * Keeps a DVD media source's items current when the transcoder reports changes, by passing change
 * callbacks through a queue to one background worker thread. The constructor registers with the
 * transcoder's callback registry, maps unique ids to itself and its descendant items, and starts
 * the worker. OnVideoDvdItemChange queues the matching item and wakes the worker, which updates it
 * and then raises OnItemChanged if change events are enabled. Queue and signalling share
 * _updateItemLocker, and Dispose stops the worker with a null sentinel before unregistering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.CommonContracts.Interfaces;
using Ellemex.Recode.Helper;
using NMTTranscoderLib.CoClasses;
using NMTTranscoderLib;
using Ellemex.Utilities;

namespace Ellemex.Recode.Encoding.PTT.MediaSource
{
    public class PttDvdShrinkingMediaSource : PttDvdMediaSource, INMTCallbackVideoDvdItemChange
    {
        /// <summary>
        /// Id from the callback registry, passed back on unregistering in Dispose; stays -1 when
        /// the registry option is not available.
        /// </summary>
        private int _callbackId = -1;
        /// <summary>
        /// Filled only in the constructor, so items that appear in the tree later are not found and
        /// their change callbacks are ignored.
        /// </summary>
        private readonly Dictionary<string, PttDvdItem> _itemDict = new Dictionary<string, PttDvdItem>();

        public delegate void OnItemChangedEvent(PttDvdItem item);
        /// <summary>
        /// Starts with an empty delegate so it can be raised without a null check; handlers run on
        /// the worker thread.
        /// </summary>
        public event OnItemChangedEvent OnItemChanged = delegate{};

        public PttDvdShrinkingMediaSource(NMTVideoDvd videoDvd, INMTranscoder transcoder, string sourcePath)
            : base(videoDvd, transcoder, sourcePath)
        {
            var callbackRegistry = Transcoder.GetTranscoderOptions().GetOption("NMT.Option.CallbackRegistry..{14D14527-AE75-4DC2-ABC0-08B0FAC0DED7}")
                    as INMTranscoderOptionCallbackRegistry;

            if (callbackRegistry != null)
                _callbackId = callbackRegistry.Register(this);

            _itemDict[UniqueId] = this;
            var items = this.Descendants().ToList();
            foreach (var i in items)
            {
                if (i is PttDvdItem)
                    _itemDict[i.UniqueId] = i as PttDvdItem;
            }

            _runUpdateItemThread = true;
            _updateItemThread = new Thread(UpdateItemThread);
            _updateItemThread.IsBackground = true;
            _updateItemThread.Start();

            // Set after the worker starts, so items updated before this line raise no event.
            EnableSendChangeEvents = true;
        }

        public override void SetEncoderProfile(IEncoderContainer encoderContainer)
        {
            if (encoderContainer != null && encoderContainer.Default is PttEncoder)
                OptionsHelper.SetGenericProfile(Transcoder.GetTranscoderOptions(), (encoderContainer.Default as PttEncoder).Profile);
        }

        public override void UpdateEstimatedSize()
        {
            UpdateTargetDuration();
        }

        public bool EnableSendChangeEvents { get; set; }

        #region Code to execute update in a thread

        private Thread _updateItemThread;
        private bool _runUpdateItemThread;
        private readonly object _updateItemLocker = new object();
        private readonly Queue<PttDvdItem> _updateItemQueue = new Queue<PttDvdItem>();

        private void UpdateItemThread()
        {
            while (_runUpdateItemThread)
            {
                PttDvdItem item = null;
                lock (_updateItemLocker)
                {
                    // Waits until a callback or Dispose queues something and pulses; the loop
                    // re-checks because waking does not guarantee a non-empty queue.
                    while (_updateItemQueue.Count == 0)
                        Monitor.Wait(_updateItemLocker);

                    item = _updateItemQueue.Dequeue();
                }

                if (item == null)
                    break;

                if (!_runUpdateItemThread)
                    return;

                // Runs outside the lock so new callbacks can queue items while an update is in
                // progress.
                item.Update(true, false);

                if (EnableSendChangeEvents)
                    OnItemChanged(item);
            }
        }

        #endregion

        public void OnVideoDvdItemChange(string bstrItemId)
        {
            lock (_updateItemLocker)
            {
                PttDvdItem item = null;
                if (_itemDict.TryGetValue(bstrItemId, out item) && item != null)
                {
                    // An item already waiting is not queued twice, but one currently being updated
                    // can be queued again.
                    if (!_updateItemQueue.Contains(item))
                        _updateItemQueue.Enqueue(item);

                    Monitor.Pulse(_updateItemLocker);
                }
            }
        }

        /// <summary>
        /// Meant for a using block: switches change events for a scope, and Dispose restores the
        /// value seen at construction.
        /// </summary>
        public class EnableSendChangeEventsHelper : IDisposable
        {
            private PttDvdShrinkingMediaSource _mediaSource;
            private bool _previousState;

            public EnableSendChangeEventsHelper(PttDvdShrinkingMediaSource mediaSource, bool enable)
            {
                _mediaSource = mediaSource;
                _previousState = mediaSource.EnableSendChangeEvents;
                _mediaSource.EnableSendChangeEvents = enable;
            }

            public void Dispose()
            {
                _mediaSource.EnableSendChangeEvents = _previousState;
            }
        }

        protected override void Dispose(bool releaseManagedResources)
        {
            if (_isDisposed)
                return;

            if (releaseManagedResources)
            {
                if (_updateItemThread != null)
                {
                    lock (_updateItemLocker)
                    {
                        _runUpdateItemThread = false;
                        _updateItemQueue.Enqueue(null);
                        Monitor.Pulse(_updateItemLocker);
                    }

                    // Waits for any running Update to finish before the callback registration and
                    // base resources are released.
                    _updateItemThread.Join();
                }

                if (Transcoder != null)
                    Transcoder.GetTranscoderOptions().UnregisterFromCallbackRegistry(_callbackId);
            }

            base.Dispose(releaseManagedResources);
        }
    }
}
