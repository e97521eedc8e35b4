/*
 * Drives a metadata framework through xUnit tests: a factory-built provider that stores, reads,
 * renames and reports metadata of temporary files, a store core that commits or rolls back whole
 * ranges and broadcasts on an IPC channel, media object id parsing, a chunked task scheduler and
 * atoms. The factory and store test classes each make a fresh temporary folder in the constructor
 * and delete it in Dispose, so no two tests share a database. The factory tests also pass that
 * folder to the container through one static property, which has to be set before the container is
 * built and Init runs. The store tests hear broadcasts on a uniquely named channel and use a Ping
 * sent afterwards as a marker that ends the messages to collect.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using Ellemex.Framework.GlobalMetadataProvider;
using Ellemex.Framework.GlobalMetadataStore;
using Ellemex.Framework.SmmAppConfig;
using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmContracts;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The databases of the factory tests go to a folder of their own: the host configures the
    /// container with this type before SmmAppConfigFactory.Init picks the container up.
    /// </summary>
    public static class FrameworkTestConfiguration
    {
        /// <summary>
        /// Static, so every factory test writes it; the Collection attribute keeps the tests of
        /// that collection from running in parallel, so one test cannot overwrite the folder of
        /// another mid-run.
        /// </summary>
        public static string Directory { get; set; }

        /// <summary>
        /// The getter combines Directory on each read, so the exported path follows whatever folder
        /// is set when the container asks for it; with Directory still null, Path.Combine throws
        /// ArgumentNullException.
        /// </summary>
        [Export(SmmConfiguration.GmdsDatabasePath)]
        public static string GmdsDatabasePath
        {
            get { return Path.Combine(Directory, "smm_gmds.db"); }
        }

        [Export(SmmConfiguration.OipmDatabasePath)]
        public static string OipmDatabasePath
        {
            get { return Path.Combine(Directory, "smm_oipm.db"); }
        }
    }

    /// <summary>
    /// SmmAppConfigFactory (006) builds the container with the real store (012), provider (007)
    /// and path mapper; a program calls Init and GetMetadataProvider and stores and reads metadata.
    /// </summary>
    [Collection("SharedProgramState")]
    public class FrameworkFactoryTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and its own
        /// pair of database files.
        /// </summary>
        private readonly string directory;
        private readonly SmmAppConfigFactory factory = new SmmAppConfigFactory();

        /// <summary>
        /// The order matters: the folder exists and Directory points at it before the builder takes
        /// the override and creates the container, and Init comes last. The same 1 and
        /// PolicyParameters.None go to both calls.
        /// </summary>
        public FrameworkFactoryTests()
        {
            // The "N" format gives 32 hex digits without hyphens, so the folder name holds no
            // characters a path would object to.
            directory = Path.Combine(Path.GetTempPath(), "smm-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            FrameworkTestConfiguration.Directory = directory;

            var builder = new SmmDependencyBuilder();
            builder.OverrideDefaultConfig(typeof(FrameworkTestConfiguration));
            builder.CreateCompositionContainer(1, PolicyParameters.None);
            factory.Init(1, PolicyParameters.None);
        }

        /// <summary>
        /// The shutdown test has already called Shutdown when Dispose runs, so Shutdown has to
        /// accept a second call; the recursive delete then removes the databases with the folder.
        /// </summary>
        public void Dispose()
        {
            factory.Shutdown();
            Directory.Delete(directory, true);
        }

        /// <summary>
        /// Writes a short text file; the tests need only a real file with a write time, not real
        /// media content.
        /// </summary>
        private string CreateFile(string name)
        {
            string file = Path.Combine(directory, name);
            File.WriteAllText(file, "media");
            return file;
        }

        /// <summary>
        /// A container with only the title set, so a read of TitleKey sees exactly what was stored.
        /// </summary>
        private static IPropertyContainer Titled(string title)
        {
            var properties = new PropertyContainer();
            properties.SetString(PropertyKeyFactory.Create(PredefinedPropertyKey.Title), title);
            return properties;
        }

        /// <summary>
        /// Passed to GetMetadata as the keys to read; element 0 is the same key used to read the
        /// value back.
        /// </summary>
        private static readonly IPropertyKey[] TitleKey = { PropertyKeyFactory.Create(PredefinedPropertyKey.Title) };

        [Fact]
        public void FactoryProvider_StoresMetadataOfAFileAndReadsItBack()
        {
            // Cast to IGlobalMetadataProvider, the interface whose members these tests call.
            var provider = (IGlobalMetadataProvider)factory.GetMetadataProvider();
            string file = CreateFile("holiday.mp4");
            var path = new MediaPath(file, false);
            // The file's own write time goes to both StoreMetadata and GetMetadata, so the read
            // matches the stored state of the file.
            DateTime time = File.GetLastWriteTimeUtc(file);

            long changeIndex = provider.StoreMetadata(path, Titled("Holiday"), time);
            IObjectMetadata read = provider.GetMetadata(path, TitleKey, time, GmdsUpdate.Immediate);

            Assert.True(changeIndex > 0);
            Assert.Equal("Holiday", read.GeneralMetadata.GetString(TitleKey[0]));
            // The title came in through StoreMetadata rather than from the file, and the
            // extraction info records that as an Application source.
            Assert.Equal(PropertySource.Application, read.ExtractionInfo.GetPropertySourceType(TitleKey[0]));
        }

        [Fact]
        public void FactoryProvider_FollowsARenameAndReportsIt()
        {
            var provider = (IGlobalMetadataProvider)factory.GetMetadataProvider();
            string oldFile = CreateFile("before.mp4");
            string newFile = Path.Combine(directory, "after.mp4");
            DateTime time = File.GetLastWriteTimeUtc(oldFile);
            provider.StoreMetadata(new MediaPath(oldFile, false), Titled("Clip"), time);
            // Snapshot of the path mapper's index before the rename, so GetMovedMediaFiles below
            // asks only about changes made after it.
            long pathChangesBefore = provider.LastChangePathMapperIndex;

            // The file moves on disk first and the provider hears of it afterwards, the order in
            // which a program would report a move.
            File.Move(oldFile, newFile);
            provider.Rename(new MediaPath(oldFile, false), new MediaPath(newFile, false));

            IObjectMetadata read = provider.GetMetadata(new MediaPath(newFile, false), TitleKey, time, GmdsUpdate.Immediate);
            Assert.Equal("Clip", read.GeneralMetadata.GetString(TitleKey[0]));
            // The parameter names the old path with an owner id; the moved-file record hands that
            // owner back, so a caller can tell which of its requests the move answers.
            var parameter = new MetadataParameter(new MediaPath(oldFile, false), "owner");
            // Single asserts that exactly one move lies between the two indexes.
            IMovedFileInfo moved = provider.GetMovedMediaFiles(pathChangesBefore, provider.LastChangePathMapperIndex, new[] { parameter }).Single();
            Assert.Equal("owner", moved.OwnerId);
            // CompareTo gives a MatchingScore; Full means the record's new path is the file's new
            // location.
            Assert.Equal(MatchingScore.Full, moved.NewPath.CompareTo(new MediaPath(newFile, false)));
        }

        [Fact]
        public void FactoryStore_ReportsAStoredChangeInTheChangeIndexes()
        {
            var provider = (IGlobalMetadataProvider)factory.GetMetadataProvider();
            string file = CreateFile("report.mp4");
            // Index before the write; the id must turn up in the range from here to the index
            // after it.
            long before = provider.LastChangeMetadataIndex;

            provider.StoreMetadata(new MediaPath(file, false), Titled("Report"), File.GetLastWriteTimeUtc(file));

            // The object id comes from the factory's own path mapper, the same one the provider
            // stored under.
            MediaObjectId id = factory.GetObjectIdPathMapper().GetObjectId(new MediaPath(file, false));
            Assert.Contains(id, provider.GetChangedObjectIds(before, provider.LastChangeMetadataIndex));
        }

        [Fact]
        public void FactoryStore_AListenerReadsTheStoreWhenItHearsOfAChange()
        {
            // As the README's example: a program hears IndexChanged and reads what was stored.
            var provider = (IGlobalMetadataProvider)factory.GetMetadataProvider();
            var path = new MediaPath(CreateFile("heard.mp4"), false);
            DateTime time = File.GetLastWriteTimeUtc(path.FindPathToVolume());
            var heard = new ManualResetEventSlim();
            // The listener ignores other messages and sets the event only when it reads back the
            // title "Heard", so a notification that arrives before the write is readable does not
            // pass the test.
            IpcMessageReceivedEventHandler listener = (sender, args) =>
            {
                if (args.Message != SimpleIpcMessage.IndexChanged) return;
                // It reads on a thread of its own (a window's, through its dispatcher) and waits for the answer.
                var read = System.Threading.Tasks.Task.Run(() => provider.GetMetadata(path, TitleKey, time, GmdsUpdate.Immediate).GeneralMetadata.GetString(TitleKey[0]));
                if (read.Wait(5000) && read.Result == "Heard") heard.Set();
            };
            factory.GetSimpleIpc().MessageReceived += listener;
            try
            {
                // The write runs on a pool thread bounded by 10 s, so if the broadcast and the
                // read inside the handler wait on each other the test fails by timeout instead of
                // hanging.
                Assert.True(System.Threading.Tasks.Task.Run(() => provider.StoreMetadata(path, Titled("Heard"), time)).Wait(10000));
                Assert.True(heard.Wait(10000));
            }
            finally
            {
                // Removed in finally so the handler does not outlive the test on the factory's
                // channel.
                factory.GetSimpleIpc().MessageReceived -= listener;
            }
        }

        [Fact]
        public void FactoryProvider_RefusesOneInseparableKeyWithoutItsMate()
        {
            var provider = (IGlobalMetadataProvider)factory.GetMetadataProvider();
            string file = CreateFile("gps.jpg");
            var properties = new PropertyContainer();
            // Only the latitude is set, with no matching longitude, and the provider is expected
            // to refuse the whole store.
            properties.SetDouble(PropertyKeyFactory.Create(PredefinedPropertyKey.GPSLatitude), 48.1);

            Assert.Throws<GlobalMetadataProviderException>(() =>
                provider.StoreMetadata(new MediaPath(file, false), properties, File.GetLastWriteTimeUtc(file)));
        }

        [Fact]
        public void FactoryProvider_RefusesToReadTwoKeysOfOneLegacyIdTogether()
        {
            var provider = (IGlobalMetadataProvider)factory.GetMetadataProvider();
            string file = CreateFile("duration.mp4");
            // The estimated and exact durations are requested together; the test expects the
            // provider to refuse that pair in one read.
            var keys = new[] { PropertyKeyFactory.Create(PredefinedPropertyKey.DurationEstimated), PropertyKeyFactory.Create(PredefinedPropertyKey.DurationExact) };

            Assert.Throws<GlobalMetadataProviderException>(() =>
                provider.GetMetadata(new MediaPath(file, false), keys, File.GetLastWriteTimeUtc(file), GmdsUpdate.Immediate));
        }

        [Fact]
        public void FactoryProvider_RefusesToRenameAFileToAFolder()
        {
            var provider = (IGlobalMetadataProvider)factory.GetMetadataProvider();
            string file = CreateFile("file.mp4");

            // The destination is the test folder, with the flag true, while the source is a file
            // with the flag false.
            Assert.Throws<ArgumentException>(() => provider.Rename(new MediaPath(file, false), new MediaPath(directory, true)));
        }

        [Fact]
        public void Factory_RefusesEveryGetAfterShutdown()
        {
            // After Shutdown a get is expected to throw SmmException instead of handing out a
            // provider.
            factory.Shutdown();

            Assert.Throws<SmmException>(() => factory.GetMetadataProvider());
        }

        /// <summary>
        /// Minimal parameter for GetMovedMediaFiles: FileChangeTime is DateTime.MinValue and
        /// MediaObjectId null, so only the path and the owner id carry information.
        /// </summary>
        private sealed class MetadataParameter : IMetadataParameter
        {
            public MetadataParameter(IMediaPath mediaPath, object ownerId)
            {
                MediaPath = mediaPath;
                OwnerId = ownerId;
            }

            public IMediaPath MediaPath { get; private set; }

            public DateTime FileChangeTime { get { return DateTime.MinValue; } }

            public object OwnerId { get; private set; }

            public MediaObjectId MediaObjectId { get { return null; } }
        }
    }

    /// <summary>
    /// Every write of the metadata store is one scoped database action (IDataStorageAdapter.BeginActions
    /// → SQLiteConnector): it commits and broadcasts when it succeeded and rolls back when it failed.
    /// </summary>
    public class FrameworkStoreTests : IDisposable
    {
        private readonly string directory;
        private readonly SimpleIpc channel;
        private readonly BlockingCollection<SimpleIpcMessage> messages = new BlockingCollection<SimpleIpcMessage>();

        public FrameworkStoreTests()
        {
            directory = Path.Combine(Path.GetTempPath(), "gmds-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            // A fresh channel name per test keeps broadcasts of other tests and processes out of
            // this queue.
            channel = new SimpleIpc("gmds-tests-" + Guid.NewGuid().ToString("N"));
            // Every message heard is queued; Heard drains the queue up to the marker.
            channel.MessageReceived += (sender, args) => messages.Add(args.Message);
        }

        public void Dispose()
        {
            // The channel is disposed before the folder is deleted, so no handler adds to the
            // queue after the test has ended.
            channel.Dispose();
            Directory.Delete(directory, true);
        }

        /// <summary>
        /// The messages heard before a Ping sent now (they arrive in order, off the sender's thread).
        /// </summary>
        private List<SimpleIpcMessage> Heard()
        {
            // Since messages arrive in order, everything taken before this Ping was broadcast
            // earlier. The loop ends on the Ping or after a 10 s wait with nothing taken; an empty
            // list means the Ping came first.
            channel.Broadcast(SimpleIpcMessage.Ping);
            var heard = new List<SimpleIpcMessage>();
            SimpleIpcMessage message;
            while (messages.TryTake(out message, 10000) && message != SimpleIpcMessage.Ping)
            {
                heard.Add(message);
            }
            return heard;
        }

        /// <summary>
        /// The title is an object so the rollback test can pass a Guid, a value the store is
        /// expected to fail on.
        /// </summary>
        private static IObjectMetadata Titled(IGlobalMetadataStore store, object title)
        {
            IObjectMetadata md = store.CreateEmptyObjectMetadata();
            md.GeneralMetadata.SetObject(PropertyKeyFactory.Create(PredefinedPropertyKey.Title), title);
            return md;
        }

        [Fact]
        public void StoreAction_CommitsAllOfARangeAndBroadcastsTheChange()
        {
            using (var store = new GlobalMetadataStoreCore(channel, Path.Combine(directory, "gmds.db")))
            {
                var first = new MediaObjectId(1, "a.jpg");
                var second = new MediaObjectId(1, "b.jpg");

                // One index comes back per entry, so two entries give two indexes; LastChangeIndex
                // must equal the larger one.
                List<long> indexes = store.StoreRange(new Dictionary<MediaObjectId, IObjectMetadata>
                    {
                        { first, Titled(store, "A") },
                        { second, Titled(store, "B") }
                    }).ToList();

                Assert.Equal(2, indexes.Count);
                Assert.Equal(indexes.Max(), store.LastChangeIndex);
                Assert.Equal("B", store.GetMetadata(second, DateTime.MinValue, null).GeneralMetadata.GetString(PropertyKeyFactory.Create(PredefinedPropertyKey.Title)));
                // A single IndexChanged for the whole range, not one per write.
                Assert.Equal(new[] { SimpleIpcMessage.IndexChanged }, Heard());
            }
        }

        [Fact]
        public void StoreAction_RollsBackTheWholeRangeWhenOneWriteFails()
        {
            using (var store = new GlobalMetadataStoreCore(channel, Path.Combine(directory, "gmds.db")))
            {
                var first = new MediaObjectId(1, "a.jpg");
                var second = new MediaObjectId(1, "b.jpg");
                long before = store.LastChangeIndex;

                // The first entry is valid and the second fails; the asserts below show that the
                // first write was undone as well.
                Assert.Throws<GlobalMetadataStoreException>(() => store.StoreRange(new Dictionary<MediaObjectId, IObjectMetadata>
                    {
                        { first, Titled(store, "A") },
                        { second, Titled(store, Guid.NewGuid()) }
                    }));

                // Null for the first id proves its write was rolled back; the unchanged index and
                // empty message list show that nothing was committed or broadcast.
                Assert.Null(store.GetMetadata(first, DateTime.MinValue, null));
                Assert.Equal(before, store.LastChangeIndex);
                Assert.Empty(Heard());
            }
        }

        [Fact]
        public void Store_DropsTheValuesOfAnOlderFileWhenTheFileTimeChanged()
        {
            using (var store = new GlobalMetadataStoreCore(channel, Path.Combine(directory, "gmds.db")))
            {
                var id = new MediaObjectId(4, "d.jpg");
                IObjectMetadata old = Titled(store, "Old");
                old.ExtractionInfo.FileModificationTime = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // Stored with the older file time; the second store carries a newer time and only
                // an album value.
                store.Store(id, old);
                IObjectMetadata newer = store.CreateEmptyObjectMetadata();
                newer.GeneralMetadata.SetString(PropertyKeyFactory.Create(PredefinedPropertyKey.Album), "New");
                newer.ExtractionInfo.FileModificationTime = new DateTime(2021, 1, 1, 0, 0, 0, DateTimeKind.Utc);

                store.Store(id, newer);

                IObjectMetadata read = store.GetMetadata(id, DateTime.MinValue, null);
                // The title of the older file is gone, not merged with the newer values.
                Assert.False(read.GeneralMetadata.HasProperty(PropertyKeyFactory.Create(PredefinedPropertyKey.Title)));
                Assert.Equal("New", read.GeneralMetadata.GetString(PropertyKeyFactory.Create(PredefinedPropertyKey.Album)));
            }
        }

        /// <summary>
        /// Join returns once the thread has ended, and a Mutex still held by a thread that ended
        /// counts as abandoned.
        /// </summary>
        private static void RunOnAThreadThatEnds(Action action)
        {
            var thread = new Thread(() => action());
            thread.Start();
            thread.Join();
        }

        [Fact]
        public void StoreAction_TakesOverALockWhoseHolderEndedAndLeavesItFree()
        {
            // A named mutex is system wide, so each new Mutex under this name here refers to the
            // same lock.
            const string databaseLockId = "0B794B25-8F78-45CB-ADA1-E3A668C97693";
            // This thread takes the lock and ends without releasing it, leaving it abandoned
            // before the store runs.
            RunOnAThreadThatEnds(() => new Mutex(false, databaseLockId).WaitOne());
            RunOnAThreadThatEnds(() =>
            {
                // The store has to take over the abandoned lock, finish its write and release the
                // lock again.
                using (var store = new GlobalMetadataStoreCore(channel, Path.Combine(directory, "gmds.db")))
                {
                    store.Store(new MediaObjectId(1, "a.jpg"), Titled(store, "A"));
                }
            });

            bool abandoned = false;
            RunOnAThreadThatEnds(() =>
            {
                using (var mutex = new Mutex(false, databaseLockId))
                {
                    try
                    {
                        // If the store had left the lock abandoned again, this wait would throw
                        // AbandonedMutexException.
                        mutex.WaitOne();
                    }
                    catch (AbandonedMutexException)
                    {
                        abandoned = true;
                    }
                    // In both paths this thread owns the mutex here, since an
                    // AbandonedMutexException still grants ownership, so the release is valid
                    // either way.
                    mutex.ReleaseMutex();
                }
            });

            // Join has returned, so the flag set on the other thread is read after that thread
            // ended.
            Assert.False(abandoned);
        }

        [Fact]
        public void Store_ReportsAFileThatIsNoDatabaseAsFatal()
        {
            string database = Path.Combine(directory, "broken.db");
            // 4096 'x' characters make a file that exists but holds no database, so opening it is
            // expected to fail as fatal rather than create a new one.
            File.WriteAllText(database, new string('x', 4096));

            var ex = Assert.Throws<GlobalMetadataStoreException>(() => new GlobalMetadataStoreCore(channel, database));

            Assert.Equal(DBErrorCode.FatalError, ex.ErrorCode);
        }
    }

    /// <summary>
    /// MediaObjectId (002) is the "folder:baseName" id every store and mapper keys on.
    /// </summary>
    public class FrameworkMediaObjectIdTests
    {
        /// <summary>
        /// "12:" parses to folder 12 with an empty base name, and ToString gives back the exact
        /// text it was parsed from.
        /// </summary>
        [Theory]
        [InlineData("12:photo.jpg", 12, "photo.jpg")]
        [InlineData("12:", 12, "")]
        public void MediaObjectId_ParsesFolderAndBaseName(string serialized, long folderId, string baseName)
        {
            var id = new MediaObjectId(serialized);

            Assert.Equal(folderId, id.FolderId);
            Assert.Equal(baseName, id.BaseName);
            Assert.Equal(serialized, id.ToString());
        }

        /// <summary>
        /// No colon, two colons, empty text and a folder that is no number are rejected, each with
        /// its own exception type.
        /// </summary>
        [Theory]
        [InlineData("12", typeof(ArgumentException))]
        [InlineData("1:2:3", typeof(ArgumentException))]
        [InlineData("", typeof(ArgumentNullException))]
        [InlineData("folder:photo.jpg", typeof(FormatException))]
        public void MediaObjectId_RejectsMalformedText(string serialized, Type exceptionType)
        {
            Assert.Throws(exceptionType, () => new MediaObjectId(serialized));
        }

        [Fact]
        public void MediaObjectId_RejectsAColonInTheBaseName()
        {
            Assert.Throws<ArgumentException>(() => new MediaObjectId(1, "a:b"));
        }

        /// <summary>
        /// Folder -7 counts as a connect file id and folder 7 does not.
        /// </summary>
        [Theory]
        [InlineData(-7, true)]
        [InlineData(7, false)]
        public void MediaObjectId_KnowsEllemexConnectFileIds(long folderId, bool isConnect)
        {
            Assert.Equal(isConnect, new MediaObjectId(folderId, "x").IsEllemexConnectFileId);
        }

        /// <summary>
        /// Equality follows folder and base name, whichever constructor built the id.
        /// </summary>
        [Fact]
        public void MediaObjectId_EqualsAnIdOfTheSameFolderAndBaseName()
        {
            Assert.Equal(new MediaObjectId("5:a.jpg"), new MediaObjectId(5, "a.jpg"));
            Assert.NotEqual(new MediaObjectId("5:a.jpg"), new MediaObjectId(6, "a.jpg"));
        }
    }

    /// <summary>
    /// The tasks of SmmBasics (014): the scheduler runs their chunks, the task reports its states.
    /// </summary>
    public class FrameworkTaskTests
    {
        /// <summary>
        /// Each ProcessChunk logs its name and reports whether chunks remain: with 2 chunks, the
        /// first call drops the count to 1 and returns true, the second drops it to 0 and returns
        /// false.
        /// </summary>
        private sealed class CountingTask : Task
        {
            private readonly List<string> log;
            private readonly string name;
            private int chunksLeft;

            public CountingTask(string name, int chunks, TaskPriority priority, List<string> log) : base(priority)
            {
                this.name = name;
                chunksLeft = chunks;
                this.log = log;
            }

            protected override bool ProcessChunk()
            {
                log.Add(name);
                return --chunksLeft > 0;
            }
        }

        [Fact]
        public void Scheduler_RunsTheHighestPriorityFirstAndEqualOnesInTurn()
        {
            var log = new List<string>();
            var scheduler = new TaskScheduler();
            scheduler.AddTask(new CountingTask("low", 1, TaskPriority.Low, log));
            scheduler.AddTask(new CountingTask("a", 2, TaskPriority.Normal, log));
            scheduler.AddTask(new CountingTask("b", 2, TaskPriority.Normal, log));

            // Runs chunks until the scheduler reports that none ran.
            while (scheduler.ProcessNextChunk())
            {
            }

            // The two Normal tasks take turns chunk by chunk (a, b, a, b) and the Low task runs
            // only after both finished; Count 0 shows finished tasks are removed.
            Assert.Equal(new[] { "a", "b", "a", "b", "low" }, log);
            Assert.Equal(0, scheduler.Count);
        }

        [Fact]
        public void Scheduler_FollowsAPriorityChangedWhileTheTaskWaits()
        {
            var log = new List<string>();
            var scheduler = new TaskScheduler();
            var low = new CountingTask("low", 1, TaskPriority.Low, log);
            scheduler.AddTask(new CountingTask("normal", 1, TaskPriority.Normal, log));
            scheduler.AddTask(low);

            // Raised after queuing, so the scheduler has to read the changed priority when it
            // picks the next chunk.
            low.Priority = TaskPriority.High;
            while (scheduler.ProcessNextChunk())
            {
            }

            Assert.Equal(new[] { "low", "normal" }, log);
        }

        [Fact]
        public void Task_ReportsStartedThenCompletedAndCompletesOnce()
        {
            var scheduler = new TaskScheduler();
            var task = new CountingTask("t", 2, TaskPriority.Normal, new List<string>());
            var states = new List<TaskSate>();
            int completed = 0;
            task.StateChanged += (sender, args) => states.Add(args.State);
            task.Completed += (sender, args) => { completed++; Assert.Same(task, args.Task); };
            scheduler.AddTask(task);

            while (scheduler.ProcessNextChunk())
            {
            }

            Assert.Equal(new[] { TaskSate.Started, TaskSate.Completed }, states);
            Assert.Equal(1, completed);
            Assert.True(task.IsCompleted);
            // Two chunks ran, so two chunk times were recorded; Owner is null once the task has
            // finished.
            Assert.Equal(2, task.ChunkTimes.Count);
            Assert.Null(task.Owner);
        }

        [Fact]
        public void Task_AbortedRunsNoFurtherChunk()
        {
            var log = new List<string>();
            var scheduler = new TaskScheduler();
            var task = new CountingTask("t", 5, TaskPriority.Normal, log);
            scheduler.AddTask(task);
            // One chunk runs and logs once before the abort.
            scheduler.ProcessNextChunk();

            task.Abort();
            // After Abort this call runs no chunk, so the log keeps its single entry and the task
            // counts as completed.
            scheduler.ProcessNextChunk();

            Assert.Single(log);
            Assert.True(task.IsCompleted);
        }

        [Fact]
        public void Scheduler_RefusesATaskOwnedElsewhereAndAPriorityChangeOfAForeignTask()
        {
            var task = new CountingTask("t", 1, TaskPriority.Normal, new List<string>());
            // Once this scheduler owns the task, another scheduler can neither add it nor change
            // its priority.
            new TaskScheduler().AddTask(task);

            Assert.Throws<InvalidOperationException>(() => new TaskScheduler().AddTask(task));
            Assert.Throws<ArgumentException>(() => new TaskScheduler().ChangeTaskPriority(task, TaskPriority.High));
        }
    }

    /// <summary>
    /// Atoms (014): one atom per name, counted from 0xC000, with zero based indexes from there.
    /// </summary>
    public class FrameworkAtomTests
    {
        [Fact]
        public void Atom_OfTheSameNameIsTheSameAtom()
        {
            // A unique name per run, so the first call creates the atom and the second finds it.
            string name = "atom-" + Guid.NewGuid().ToString("N");

            Atom first = Atom.CreateFromAtomName(name);
            Atom second = Atom.CreateFromAtomName(name);

            Assert.Equal(first, second);
            Assert.Equal(name, first.Name);
            Assert.True(first.AtomBased >= Atoms.FirstAtom);
        }

        [Theory]
        [InlineData(5, 49157)]
        public void Atom_ZeroBasedCountsFromTheFirstAtom(int zeroBased, int atomBased)
        {
            // 0xC000 is 49152, so zero based 5 is atom based 49152 + 5 = 49157, and the conversion
            // runs both ways.
            Assert.Equal(atomBased, Atom.CreateFromZeroBased(zeroBased).AtomBased);
            Assert.Equal(zeroBased, Atom.CreateFromAtomBased(atomBased).ZeroBased);
        }

        [Fact]
        public void Atoms_RefuseAnEmptyName()
        {
            // The empty name is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => Atoms.Instance.GetAtom(""));
        }
    }
}
