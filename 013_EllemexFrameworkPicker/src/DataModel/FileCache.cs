/*
 * Collects IFile items into batches and hands each batch to a callback. A batch goes out when it
 * reaches 100 items, or when a 300 ms timer fires while any items are waiting. Add, Flush and
 * Dispose share one lock, and after each delivery the list is replaced rather than cleared.
 * Dispose stops the timer and delivers whatever is left.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Ellemex.Framework.Picker.DataModel
{
    internal sealed class FileCache : IDisposable
    {
        private object lockObject = new object();

        private const int CacheSize = 100;
        private const int FlushWaitTime = 300;

        private Timer flushTimer;
        private PopulateCallback callback;

        private List<IFile> files = new List<IFile>(CacheSize);

        internal FileCache(PopulateCallback callback)
        {
            this.callback = callback;
        }

        #region Private methods
        /// <summary>
        /// Runs on a thread-pool thread each time the timer fires.
        /// </summary>
        private void FlusherThread(Object obj)
        {
            Flush();
        }

        internal void Flush()
        {
            // The callback runs while the lock is held, so an Add from another thread waits until
            // the callback returns.
            lock (this.lockObject)
            {
                if (files.Count > 0)
                {
                    callback(files);
                    // A new list is made instead of clearing the old one, so the callback may keep
                    // the list it was given.
                    files = new List<IFile>(CacheSize);
                }
            }
        }
        #endregion

        #region Interface
        internal void Add(IFile file)
        {
            lock (this.lockObject)
            {
                // The timer is created on the first Add; it first fires 300 ms later and then
                // every 300 ms.
                if (flushTimer == null)
                    flushTimer = new Timer(new TimerCallback(FlusherThread), null, FlushWaitTime, FlushWaitTime);

                files.Add(file);
                // For example, the 100th Add delivers the batch at once without waiting for the
                // timer.
                if (files.Count == CacheSize)
                {
                    callback(files);
                    files = new List<IFile>(CacheSize);
                }
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            lock (this.lockObject)
            {
                if(flushTimer != null)
                {
                    flushTimer.Dispose();
                    flushTimer = null;
                }

                // Flush takes the same lock again, which is allowed because Monitor locks are
                // reentrant on the same thread.
                Flush();
            }
        }
        #endregion
    }
}
