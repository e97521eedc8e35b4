using System;
using System.Security.Cryptography;
using System.Threading;
using CmoFw.IO;
using Ellemex.Framework.Toolkit.IO;

namespace Ellemex.Framework.SmmBasics.Helper
{
	/// <summary>
	/// A named multiple reader - single writer lock synchronization object.
	/// </summary>
	public class NamedMultiReaderSingleWriter : IDisposable
	{
		/// <summary>
		/// This is the maximum number of readers to be used
		/// </summary>
		public const int MaxNumberReaders = 100;

		/// <summary>
		/// The name plus this suffix is the system-wide semaphore name shared by every process
		/// using the same path.
		/// </summary>
		const string readersKey = "readersCounter-nmlksdoiujt";
		const string writersKey = "writerLock-nmlksdoiujt";

		string name;
		Semaphore readersCounter;
		Mutex writerLock;
		Thread writerThread;
		readonly object readerThreadsLocker = new object();
		/// <summary>
		/// Tracks only this process's reader threads; the semaphore count spans all processes.
		/// </summary>
		readonly Bag<Thread> readerThreads = new Bag<Thread>();
		bool shallIgnoreAbandonedMutexException;

		/// <summary>
		/// Constructor
		/// </summary>
		public NamedMultiReaderSingleWriter(string name, bool shallIgnoreAbandonedMutexException)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");
			this.name = FileHelper.NormalizePath(name);
			this.shallIgnoreAbandonedMutexException = shallIgnoreAbandonedMutexException;

			// Both suffixes are at most 26 characters, so len is 27 and names longer than 233
			// characters are cut, keeping their last 233 characters.
			var len = Math.Max(readersKey.Length, writersKey.Length) + 1;
			if (this.name.Length > 260 - len)
				this.name = this.name.Substring(this.name.Length - (260 - len));
			// A backslash in a kernel object name is read as a namespace separator, so path
			// separators must not reach it.
			this.name = this.name.Replace('\\', '-');

			// Starts full at 100; each reader takes one slot, so readers in use = 100 minus
			// available count.
			readersCounter = new Semaphore(MaxNumberReaders, MaxNumberReaders, this.name + readersKey);
			writerLock = new Mutex(false, GetMutexName(this.name));
		}

		/// <summary>
		/// Dispose the NamdedMultiReaderSingleWriter instance
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Implementation of the Dispose pattern - this is for the
		/// "real" Dispose pattern for inheriting properly
		/// </summary>
		/// <param name="isDisposing">Whether the method was called from Dispose(). If not, it was called from the finalizer</param>
		protected virtual void Dispose(bool isDisposing)
		{
			// A null name marks the instance as disposed, so repeated Dispose calls do nothing.
			if (name == null)
			{
				return;
			}
			if (isDisposing)
			{
				name = null;
			}
			if (readersCounter != null)
			{
				readersCounter.Dispose();
				readersCounter = null;
			}
			if (writerLock != null)
			{
				writerLock.Dispose();
				writerLock = null;
			}
		}

		/// <summary>
		/// Enter this object as reader.
		/// </summary>
		public void EnterReader()
		{
			try
			{
				// Taking the writer mutex first makes new readers wait while a writer holds it. An
				// AbandonedMutexException still grants ownership, so continuing is possible.
				writerLock.WaitOne();
			}
			catch (AbandonedMutexException)
			{
				if (!shallIgnoreAbandonedMutexException)
					throw;
			}

			readersCounter.WaitOne();
			lock (readerThreadsLocker)
				readerThreads.Add(Thread.CurrentThread);
			// Released right after the slot is taken, so readers only hold the mutex briefly.
			writerLock.ReleaseMutex();
		}

		/// <summary>
		/// Leave this object as reader.
		/// </summary>
		/// <returns>The previous count of the readers semaphore</returns>
		public int LeaveReader()
		{
			lock (readerThreadsLocker)
				if (readerThreads.HowMany(Thread.CurrentThread) > 0)
					readerThreads.Remove(Thread.CurrentThread);
			// Release returns the count before this release.
			return readersCounter.Release();
		}

		/// <summary>
		/// Enter this object as writer.
		/// </summary>
		public void EnterWriter()
		{
			try
			{
				writerLock.WaitOne();
			}
			catch (AbandonedMutexException)
			{
				if (!shallIgnoreAbandonedMutexException)
					throw;
			}

			// The mutex stays held for the whole write, which blocks new readers while existing
			// ones drain.
			while (true)
			{
				readersCounter.WaitOne();
				// Release returns the count after this thread's own WaitOne. With no readers, 99
				// is returned and the count is 1; with two other readers it is 3.
				int currentReadersCount = MaxNumberReaders - readersCounter.Release();
				if (currentReadersCount == 1)
				{
					WritersCount += 1;
					if (writerThread != Thread.CurrentThread)
					{
						writerThread = Thread.CurrentThread;
					}
					break;
				}
				else
				{
					// A thread that is the only reader may upgrade: its own read slots plus this
					// probe make up the whole count.
					lock (readerThreadsLocker)
						if (readerThreads.NumberOfDifferentEntries == 1)
						{
							int myReadCounts = readerThreads.HowMany(Thread.CurrentThread);
							if (myReadCounts == currentReadersCount - 1) // the counter + myReadCounts are the x MaxNumberReaders!
							{
								WritersCount += 1;
								if (writerThread != Thread.CurrentThread)
									writerThread = Thread.CurrentThread;
								break;
							}
						}
				}
				// Poll every 2 ms until the readers leave.
				Thread.Sleep(2);
			}
		}

		/// <summary>
		/// Leave this object as writer.
		/// </summary>
		public void LeaveWriter()
		{
			// The mutex is reentrant, so nested EnterWriter calls are counted and each needs its
			// own LeaveWriter.
			if (--WritersCount == 0)
				writerThread = null;
			writerLock.ReleaseMutex();
		}

		/// <summary>
		/// This property indicates whether this thread is a writer.
		/// </summary>
		public bool IsCurrentThreadWriter
		{
			get
			{
				bool isWriter;
				try
				{
					// Succeeds if the mutex is free or already owned by this thread.
					isWriter = writerLock.WaitOne(0);
				}
				catch (AbandonedMutexException)
				{
					if (!shallIgnoreAbandonedMutexException)
						throw;
					isWriter = true;
				}
				if (isWriter)
				{
					// A free mutex does not make this thread a writer; only a set writerThread
					// does. The probe acquisition is then released.
					if (writerThread == null)
						isWriter = false;
					writerLock.ReleaseMutex();
				}
				return isWriter;
			}
		}

		/// <summary>
		/// This property indicates whether this thread is a reader.
		/// </summary>
		public bool IsCurrentThreadReader
		{
			get
			{
				bool isReader;
				lock (readerThreadsLocker)
					isReader = readerThreads.HowMany(Thread.CurrentThread) > 0;
				return isReader;
			}
		}

		#region other stats
		/// <summary>
		/// Get the amounts of readers.
		/// </summary>
		internal int ReadersCount { get { return readerThreads.Count; } }

		/// <summary>
		/// Get the amount of writers.
		/// </summary>
		internal int WritersCount { get; private set; }

		/// <summary>
		/// Get the amount of different readers.
		/// </summary>
		internal int DifferentReadersCount { get { return readerThreads.NumberOfDifferentEntries; } }
		#endregion

		internal static string GetMutexName(string name)
		{
			return name + writersKey;
		}
	}
}
