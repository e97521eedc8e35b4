/*
 * Tests for the Recode side of the suite, driven through its helpers and view models with small
 * inputs built in the test itself. RecodeTestStream is a media item with plain settable
 * properties, so the trim, rotate, audio and tree code can be run without real media. The
 * launch-info, editor hand-over, import-scan and options classes each make their own temp folder
 * per test and delete it in Dispose, so the files they write are not seen by other tests. State
 * shared between tests, such as the LaunchInfoManager singleton's event and the static
 * RecodeOptions.FilePath, is put back in a finally block or in Dispose. The remaining classes
 * check licence gating of profiles, clamping of trim and rotate values, how target audio falls
 * back to stream values, and the arithmetic of trim ranges and stepped value ranges.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ellemex.License;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Encoding.PTT.MediaSource;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.SubOptions;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.ViewModels;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// A media item with an audio stream's values, for the view models that edit a job's source.
    /// </summary>
    internal class RecodeTestStream : IAudioStreamWithProfile
    {
        /// <summary>
        /// Trim and AudioAttributes are created here because the view models write to item.Trim and
        /// the audio tests set IDs on AudioAttributes directly, and both would be null otherwise;
        /// the item starts enabled.
        /// </summary>
        public RecodeTestStream()
        {
            Trim = new TrimRange();
            AudioAttributes = new ProfileAudioAttributes();
            Enabled = true;
        }

        /// <summary>
        /// The accessors are empty, so handlers that view models attach are dropped and this item
        /// never raises a change notice.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        public string Name { get; set; }
        public long Size { get; set; }
        public IItem Next { get; set; }
        public IItem Parent { get; set; }
        public IItem Previous { get; set; }
        public IItem FirstChild { get; set; }
        public int Index { get; set; }
        public bool CanSetName { get; set; }
        public bool Enabled { get; set; }
        public bool CanChangeEnabled { get; set; }
        public void EnableAll(bool bEnable) { Enabled = bEnable; }
        /// <summary>
        /// Any item with no Parent counts as a root, as the tree test's root item is.
        /// </summary>
        public bool IsRoot { get { return Parent == null; } }
        public string UniqueId { get; set; }
        /// <summary>
        /// Children is always empty, so the tree test can only reach child items through FirstChild
        /// and Next.
        /// </summary>
        public IEnumerable<IItem> Children { get { return Enumerable.Empty<IItem>(); } }
        public void Dispose() { }
        public long Duration { get; set; }
        public TrimRange Trim { get; set; }
        public int Rotate { get; set; }
        public CropRect Crop { get; set; }
        /// <summary>
        /// Each call returns a new default rectangle, whatever Crop is set to.
        /// </summary>
        public CropRect GetAutoDetectedCrop() { return new CropRect(); }
        public CropAspectRatio CropAspect { get; set; }
        public CropMode CropMode { get; set; }
        public bool IsSpliteByChapter { get; set; }
        public int BitRate { get; set; }
        public int Channels { get; set; }
        public int SampleRate { get; set; }
        public AudioEncoding Format { get; set; }
        public AudioExtension Extension { get; set; }
        public string Language { get; set; }
        public string TwoLetterLC { get; set; }
        public int InternalIndex { get; set; }
        public LicenseLimitationId LicenseLimitation { get; set; }
        public ProfileAudioAttributes AudioAttributes { get; set; }
    }

    /// <summary>
    /// Single instance: a second start hands a launch-info file (or a Kwik media list) to the running copy,
    /// whose LaunchInfoManager reads the view to open and the files to import.
    /// </summary>
    public class RecodeLaunchInfoTests : IDisposable
    {
        /// <summary>
        /// The folder name carries a fresh GUID in "N" form, and xUnit builds a new instance for
        /// each test, so every test gets its own empty folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "RecodeLaunchInfoTests_" + Guid.NewGuid().ToString("N"));

        public RecodeLaunchInfoTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The delete is recursive, so it also removes the launch-info files the test wrote
            // into the folder.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Saves the given root element as a whole XML document under the test folder and returns
        /// the full path that the manager is then given.
        /// </summary>
        private string WriteLaunchInfo(string name, XElement root)
        {
            string path = Path.Combine(_folder, name);
            new XDocument(root).Save(path);
            return path;
        }

        [Fact]
        public void SingleInstanceHandOver_LaunchInfoFile_GivesViewModeAndFiles()
        {
            // The name ends with App.LAUNCH_INFO_XML, so the file is named the way a hand-over
            // file is named. The root is LaunchInfo, with a ViewMode attribute and a Files list of
            // File elements that each carry a Path.
            string path = WriteLaunchInfo("job" + Ellemex.Recode.App.LAUNCH_INFO_XML, new XElement("LaunchInfo",
                new XAttribute("ViewMode", "MainViewMode.VideoTranscodingJobs"),
                new XElement("Files",
                    new XElement("File", new XAttribute("Path", @"C:\Videos\a.mp4")),
                    new XElement("File", new XAttribute("Path", @"C:\Videos\b.avi")))));

            // The second argument is the fallback view. Here the ViewMode attribute is present, so
            // it wins, and the paths come back in document order.
            Assert.Equal("MainViewMode.VideoTranscodingJobs", LaunchInfoManager.Instance.GetViewModeFromXml(path, "MainViewMode.Home"));
            Assert.Equal(new[] { @"C:\Videos\a.mp4", @"C:\Videos\b.avi" }, LaunchInfoManager.Instance.ReadFileList(path));
        }

        [Fact]
        public void SingleInstanceHandOver_KwikMediaList_GivesFilesAndKeepsDefaultView()
        {
            // The Kwik list uses the KwikXML tag and attribute names and has no ViewMode, so the
            // fallback view passed in is expected back while the file list is still read.
            string path = WriteLaunchInfo("list.xml", new XElement(KwikXML.RecodeFilesTag,
                new XElement(KwikXML.FilesTag, new XElement(KwikXML.FileTag, new XAttribute(KwikXML.PathAttribute, @"D:\clip.mov")))));

            Assert.Equal("MainViewMode.Home", LaunchInfoManager.Instance.GetViewModeFromXml(path, "MainViewMode.Home"));
            Assert.Equal(new[] { @"D:\clip.mov" }, LaunchInfoManager.Instance.ReadFileList(path));
        }

        [Theory]
        [InlineData("broken" + ".launchinfo.xml", true)]
        public void SingleInstanceHandOver_UnreadableFile_FallsBackToDefault(string name, bool write)
        {
            string path = Path.Combine(_folder, name);
            if (write)
            {
                // The attribute value is never closed, so the document cannot be parsed.
                File.WriteAllText(path, "<LaunchInfo ViewMode=");
            }

            // Neither reader may throw on the broken file: the view falls back to the passed
            // default, and the file list comes back empty.
            Assert.Equal("MainViewMode.Home", LaunchInfoManager.Instance.GetViewModeFromXml(path, "MainViewMode.Home"));
            Assert.Empty(LaunchInfoManager.Instance.ReadFileList(path));
        }

        /// <summary>
        /// The path in capitals is expected as FromRecode, which shows the name check ignores case;
        /// another .xml name is expected as FromKwik.
        /// </summary>
        [Theory]
        [InlineData(@"C:\Temp\JOB.LAUNCHINFO.XML", SourceType.FromRecode)]
        [InlineData(@"C:\Temp\kwik.xml", SourceType.FromKwik)]
        public void SingleInstanceHandOver_ReceivedPath_IsRaisedWithItsSource(string path, SourceType expected)
        {
            var received = new List<LaunchInfoArgs>();
            LaunchInfoManager.LaunchInfoAddEventHandler handler = (s, e) => received.Add(e);
            // The handler is attached to the shared singleton and removed in the finally block, so
            // later tests on the same instance don't collect into this list.
            LaunchInfoManager.Instance.LaunchInfoAdding += handler;
            try
            {
                LaunchInfoManager.Instance.ReceiveHandOver(path);
                // An empty path must raise nothing: after two hand-overs, exactly one event is
                // expected.
                LaunchInfoManager.Instance.ReceiveHandOver(string.Empty);
            }
            finally
            {
                LaunchInfoManager.Instance.LaunchInfoAdding -= handler;
            }

            // Assert.Single both checks the count and returns the one event, whose path and source
            // are then checked.
            LaunchInfoArgs args = Assert.Single(received);
            Assert.Equal(path, args.FilePath);
            Assert.Equal(expected, args.SourceType);
        }
    }

    /// <summary>
    /// Hand-over to the editor: the jobs' sources go to the video editor in a launch file it reads like a hand-over.
    /// </summary>
    public class RecodeSendToEditorTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "RecodeSendToEditorTests_" + Guid.NewGuid().ToString("N"));

        public RecodeSendToEditorTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SendToEditor_LaunchFile_ListsTheSourcesInOrder()
        {
            // WriteLaunchFile takes the source paths, a target media type and the folder to write
            // into, and returns the path of the file it wrote.
            string file = EllemexVideoProjectBuilder.WriteLaunchFile(new[] { @"C:\a.mp4", @"C:\b.mkv" }, TargetMediaType.Disc, _folder);

            // The name ends with the launch-info suffix, so the editor treats the file like any
            // hand-over.
            Assert.EndsWith(Ellemex.Recode.App.LAUNCH_INFO_XML, file);
            // The file is read back with the same reader the hand-over uses, so the order of the
            // sources must survive.
            Assert.Equal(new[] { @"C:\a.mp4", @"C:\b.mkv" }, LaunchInfoManager.Instance.ReadFileList(file));
            // The target is stored as the enum's name in a Target attribute on the root.
            Assert.Equal("Disc", (string)XDocument.Load(file).Root.Attribute("Target"));
        }
    }

    /// <summary>
    /// Import: the import scan walks the dropped or chosen paths and sorts what it finds by media
    /// type, so that each type goes to its job list.
    /// </summary>
    public class RecodeImportScanTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "RecodeImportScanTests_" + Guid.NewGuid().ToString("N"));

        public RecodeImportScanTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Joins the parts under the test folder, creates any missing parent folders and writes an
        /// empty file. The scanner has to classify these files from their names and folder layout
        /// alone, because they hold no content.
        /// </summary>
        private string Touch(params string[] parts)
        {
            string path = Path.Combine(new[] { _folder }.Concat(parts).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, string.Empty);
            return path;
        }

        [Fact]
        public void ImportMedia_ScanOfFolder_SortsFilesAndDiscStructuresByType()
        {
            // Expected counts for this layout: the two loose video files (the MKV one in capitals)
            // give VideoFile 2, and the mp3 gives Audio 1. MovieDisc with VIDEO_TS gives one DVD,
            // and notes.txt gives one Unsupported. The two BDMV trees differ only in their stream
            // file: the .m2ts one is expected as BD and the .MTS one as AVCHD. Neither stream file
            // is counted as a loose video.
            Touch("media", "holiday.mp4");
            Touch("media", "clip.MKV");
            Touch("media", "song.mp3");
            Touch("media", "notes.txt");
            Touch("media", "MovieDisc", "VIDEO_TS", "VIDEO_TS.IFO");
            Touch("media", "BluRay", "BDMV", "index.bdmv");
            Touch("media", "BluRay", "BDMV", "STREAM", "00001.m2ts");
            Touch("media", "Camera", "BDMV", "index.bdmv");
            Touch("media", "Camera", "BDMV", "STREAM", "00000.MTS");

            // MediaSourceType.Any accepts every type, so everything found is counted by type
            // instead of being filtered out.
            var scanner = new ImportPathScanner(MediaSourceType.Any, new[] { Path.Combine(_folder, "media") });
            Assert.Equal(PathScannerResult.Success, scanner.StartScan());

            Assert.Equal(2, scanner.FoundTypes[MediaSourceType.VideoFile]);
            Assert.Equal(1, scanner.FoundTypes[MediaSourceType.Audio]);
            Assert.Equal(1, scanner.FoundTypes[MediaSourceType.DVD]);
            Assert.Equal(1, scanner.FoundTypes[MediaSourceType.BD]);
            Assert.Equal(1, scanner.FoundTypes[MediaSourceType.AVCHD]);
            Assert.Equal(1, scanner.FoundTypes[MediaSourceType.Unsupported]);
            // The DVD is reported as the folder that holds VIDEO_TS, not the VIDEO_TS folder
            // itself.
            Assert.Equal(Path.Combine(_folder, "media", "MovieDisc"), scanner.PathsOf(MediaSourceType.DVD).Single());
        }

        [Fact]
        public void ImportMedia_AcceptedType_KeepsOnlyThatType()
        {
            string video = Touch("a.avi");
            Touch("b.wav");
            Touch("c.doc");

            // The scanner accepts Video. RemoveAllButThis then keeps only the VideoFile entries,
            // which leaves just the .avi; afterwards the Audio count is expected to read 0.
            var scanner = new ImportPathScanner(MediaSourceType.Video, new[] { _folder });
            scanner.StartScan();
            scanner.RemoveAllButThis(MediaSourceType.VideoFile);

            Assert.Equal(new[] { video }, scanner.ToStringArray());
            Assert.Equal(0, scanner.FoundTypes[MediaSourceType.Audio]);
        }

        [Fact]
        public void ImportMedia_DroppedDiscFolders_AreTakenAsTheirDiscs()
        {
            Touch("dvd", "VIDEO_TS", "VIDEO_TS.IFO");
            Touch("bd", "BDMV", "index.bdmv");
            Touch("bd", "BDMV", "STREAM", "00001.m2ts");

            // Here the disc folders themselves (VIDEO_TS and BDMV) are the dropped paths, and the
            // scan is expected to lift each one to its parent folder.
            var scanner = new ImportPathScanner(MediaSourceType.Any, new[] { Path.Combine(_folder, "dvd", "VIDEO_TS"), Path.Combine(_folder, "bd", "BDMV") });
            scanner.StartScan();

            Assert.Equal(Path.Combine(_folder, "dvd"), scanner.PathsOf(MediaSourceType.DVD).Single());
            Assert.Equal(Path.Combine(_folder, "bd"), scanner.PathsOf(MediaSourceType.BD).Single());
        }

        [Fact]
        public void ImportMedia_ChosenDisc_KeepsOnlyThatDisc()
        {
            Touch("one", "VIDEO_TS", "VIDEO_TS.IFO");
            Touch("two", "VIDEO_TS", "VIDEO_TS.IFO");

            var scanner = new ImportPathScanner(MediaSourceType.DVD, new[] { Path.Combine(_folder, "one"), Path.Combine(_folder, "two") });
            scanner.StartScan();
            Assert.Equal(2, scanner.FoundTypes[MediaSourceType.DVD]);

            // This overload keeps a single entry chosen by its path, after both DVDs have been
            // found.
            scanner.RemoveAllButThis(Path.Combine(_folder, "two"));
            Assert.Equal(new[] { Path.Combine(_folder, "two") }, scanner.ToStringArray());
        }

        /// <summary>
        /// GetFileType works on the name alone, because none of these files exist. A loose .iso
        /// counts as a DVD, .M2TS in capitals as a video file, and a name with no extension as
        /// unsupported.
        /// </summary>
        [Theory]
        [InlineData("x.iso", MediaSourceType.DVD)]
        [InlineData("x.M2TS", MediaSourceType.VideoFile)]
        [InlineData("x.flac", MediaSourceType.Audio)]
        [InlineData("x", MediaSourceType.Unsupported)]
        public void ImportMedia_FileExtension_GivesMediaType(string name, MediaSourceType expected)
        {
            Assert.Equal(expected, ImportPathScanner.GetFileType(name));
        }

        [Fact]
        public void ImportMedia_MissingPath_FindsNothing()
        {
            // A path that doesn't exist and a null entry are both passed over: the scan still
            // reports Success and finds nothing.
            var scanner = new ImportPathScanner(MediaSourceType.Any, new[] { Path.Combine(_folder, "gone"), null });
            Assert.Equal(PathScannerResult.Success, scanner.StartScan());
            Assert.Equal(0, scanner.Count);
        }
    }

    /// <summary>
    /// Options: MasterVM loads the options at start, the options dialog changes a copy and saves it.
    /// </summary>
    public class RecodeOptionsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "RecodeOptionsTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The field is set before the constructor runs, so it holds the real path before it is
        /// redirected; Dispose puts it back for the other tests.
        /// </summary>
        private readonly string _previousPath = RecodeOptions.FilePath;

        public RecodeOptionsTests()
        {
            // The Recode subfolder is not created here, so Save has to succeed even though its
            // target folder does not exist yet.
            RecodeOptions.FilePath = Path.Combine(_folder, "Recode", "RecodeOptions.xml");
        }

        public void Dispose()
        {
            RecodeOptions.FilePath = _previousPath;
            // Some tests never write a file, so the folder may not exist at the end.
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void Options_SaveAndLoad_KeepsEveryPage()
        {
            // Sets one value on each options page, so a page that Save or Load misses fails the
            // check below.
            var options = new RecodeOptions();
            options.Pathes.TempPath = @"D:\RecodeTemp";
            options.Warnings.QuietDeleteJob = true;
            options.PerformanceOptions.ProcessorAffinityMask = 5;
            options.OutputOptions.ListOfPreselectedLanguagesForAudio.Add(new StringListItemWithDeleteButton("German"));
            options.DevicesAndProfilesOptions.RecentProfiles.AddRecent("Phone", "MP4 720p");
            options.Misc.DefOptionsPage = OptionsPage.Warnings;
            Assert.True(options.Save());

            // A fresh instance loads from the file, so the values can only come from disk.
            var loaded = new RecodeOptions();
            Assert.True(loaded.Load());

            Assert.Equal(@"D:\RecodeTemp", loaded.Pathes.TempPath);
            Assert.True(loaded.Warnings.QuietDeleteJob);
            Assert.Equal(5, loaded.PerformanceOptions.ProcessorAffinityMask);
            Assert.Equal("German", loaded.OutputOptions.ListOfPreselectedLanguagesForAudio.Single().Value);
            Assert.Equal(new[] { "MP4 720p" }, loaded.DevicesAndProfilesOptions.RecentProfiles.GetProfiles("Phone"));
            Assert.Equal(OptionsPage.Warnings, loaded.Misc.DefOptionsPage);
        }

        [Fact]
        public void Options_CopyFrom_IsIndependentOfTheOriginal()
        {
            var original = new RecodeOptions();
            original.Warnings.QuietStopJob = true;

            var copy = new RecodeOptions();
            // Changing the copy's Warnings afterwards must leave the original unchanged, so
            // CopyFrom cannot share the Warnings object.
            copy.CopyFrom(original);
            copy.Warnings.QuietStopJob = false;

            Assert.True(original.Warnings.QuietStopJob);
        }

        /// <summary>
        /// A null value means no file is written at all; the other value is a file cut off
        /// mid-document.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("<RecodeOptions><Pathes>")]
        public void Options_NoOrBrokenFile_LoadFailsAndKeepsDefaults(string content)
        {
            if (content != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(RecodeOptions.FilePath));
                File.WriteAllText(RecodeOptions.FilePath, content);
            }
            var options = new RecodeOptions();
            // The default is read before Load so the test can show that a failed load leaves it
            // unchanged.
            string defaultTemp = options.Pathes.TempPath;

            Assert.False(options.Load());
            Assert.Equal(defaultTemp, options.Pathes.TempPath);
        }

        [Fact]
        public void Options_RecentProfiles_KeepNewestFivePerDevice()
        {
            // After P1 to P7, only the newest five remain, newest first: P7, P6, P5, P4, P3.
            // Adding P3 again moves it to the front without making a duplicate, which gives P3,
            // P7, P6, P5, P4.
            var recent = new RecentProfiles();
            for (int i = 1; i <= 7; i++)
            {
                recent.AddRecent("TV", "P" + i);
            }
            recent.AddRecent("TV", "P3");

            Assert.Equal(new[] { "P3", "P7", "P6", "P5", "P4" }, recent.GetProfiles("TV"));
        }
    }

    /// <summary>
    /// Licence: the licence refuses, so no feature, codec or profile passes its check.
    /// </summary>
    public class RecodeLicenceTests
    {
        /// <summary>
        /// Builds a master profile that supports H_264, Mpeg4 and Aac. Each supported item's
        /// LicenseLim is filled from EncoderLicenseHandling, so the presenter sees the licence
        /// state of every codec.
        /// </summary>
        private static RecodeBaseProfile MasterProfile()
        {
            var master = new RecodeBaseProfile();
            master.VideoFormatID.SupportedItems.Add(ProfileAttributeItem<VideoEncoding>.Create(VideoEncoding.H_264));
            master.VideoFormatID.SupportedItems.Add(ProfileAttributeItem<VideoEncoding>.Create(VideoEncoding.Mpeg4));
            master.Audio.AudioFormatID.SupportedItems.Add(ProfileAttributeItem<AudioEncoding>.Create(AudioEncoding.Aac));
            foreach (var item in master.VideoFormatID.SupportedItems)
            {
                item.LicenseLim = EncoderLicenseHandling.GetVideoEncoderLicenseState(item.ID);
            }
            foreach (var item in master.Audio.AudioFormatID.SupportedItems)
            {
                item.LicenseLim = EncoderLicenseHandling.GetAudioEncoderLicenseState(item.ID);
            }
            return master;
        }

        [Fact]
        public void OutputSettings_ProfileWithUnlicensedCodecs_IsNotAllowed()
        {
            var profile = new RecodeBaseProfile { ProfileName = "MP4" };
            profile.VideoFormatID.ID = VideoEncoding.H_264;
            profile.Audio.AudioFormatID.ID = AudioEncoding.Aac;

            // The presenter checks the profile's codecs against the master. A profile that is not
            // allowed is also expected to be hidden.
            var presenter = new ProfilePresenter(profile, MasterProfile());

            Assert.False(presenter.AllowedByLicense);
            Assert.False(presenter.IsVisible);
        }

        [Fact]
        public void OutputSettings_ProfileWithoutMasterProfile_IsNotAllowed()
        {
            var profile = new RecodeBaseProfile { ProfileName = "Unknown parent" };

            // A null master must not throw; the profile simply counts as not allowed.
            var presenter = new ProfilePresenter(profile, null);

            Assert.False(presenter.AllowedByLicense);
        }
    }

    /// <summary>
    /// Editing: basic editing of a job's source, trimming and turning the video.
    /// </summary>
    public class RecodeEditingTests
    {
        /// <summary>
        /// "1" turns forward by 90 degrees, and "0" or null turn back by 90, wrapping within 0 to
        /// 359. So 270 forward gives 360, which wraps to 0; 0 back gives -90, which becomes 270; 90
        /// back gives 0.
        /// </summary>
        [Theory]
        [InlineData(270, "1", 0)]
        [InlineData(0, null, 270)]
        [InlineData(90, "0", 0)]
        public void Rotate_Command_TurnsByQuarterAndWraps(int start, string direction, int expected)
        {
            var item = new RecodeTestStream { Rotate = start };
            var vm = new VideoRotateVM(item);

            vm.RotateCommand.Execute(direction);
            // UpdateMediaItem writes the model's angle into the item; the item is checked as well,
            // to prove the write happened.
            vm.UpdateMediaItem();

            Assert.Equal(expected, vm.Rotate);
            Assert.Equal(expected, item.Rotate);
        }

        [Fact]
        public void Rotate_Revert_GoesBackToZeroAndReportsChange()
        {
            var vm = new VideoRotateVM(new RecodeTestStream { Rotate = 180 });
            int changes = 0;
            vm.OnModifyed += (s, e) => changes++;

            // Reverting from 180 goes to 0, and the test expects exactly two OnModifyed notices to
            // be raised.
            vm.RevertToOriginal();

            Assert.Equal(0, vm.Rotate);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void Trim_StartAndEnd_AreKeptInsideTheSource()
        {
            var item = new RecodeTestStream();
            // The source is 60 seconds long, and every range value is kept within 0 to 60.
            var vm = new VideoTrimVM(item, TimeSpan.FromSeconds(60));

            vm.RangeStart = TimeSpan.FromSeconds(10);
            // An end set before the start is raised to the start, so 5 seconds becomes 10.
            vm.RangeEnd = TimeSpan.FromSeconds(5);
            Assert.Equal(TimeSpan.FromSeconds(10), vm.RangeEnd);

            vm.RangeEnd = TimeSpan.FromSeconds(40);
            // A negative start is clamped to 0, so the duration is the end minus the start: 40 - 0
            // = 40 seconds.
            vm.RangeStart = TimeSpan.FromSeconds(-3);
            Assert.Equal(TimeSpan.Zero, vm.RangeStart);
            Assert.Equal(TimeSpan.FromSeconds(40), vm.RangeDuration);

            // Writing back stores the chosen end in the item's trim range.
            vm.UpdateMediaItem();
            Assert.Equal(TimeSpan.FromSeconds(40), item.Trim.End);
        }

        [Fact]
        public void Trim_EndAtOrPastDuration_IsStoredAsOpenEnd()
        {
            var item = new RecodeTestStream();
            var vm = new VideoTrimVM(item, TimeSpan.FromSeconds(60));

            vm.RangeEnd = TimeSpan.FromSeconds(90);

            // Past the source, the item's end reads as the open end of -1 tick, while the model
            // shows the full 60 seconds.
            Assert.Equal(TimeSpan.FromTicks(-1), item.Trim.End);
            Assert.Equal(TimeSpan.FromSeconds(60), vm.RangeEnd);

            // A negative duration is clamped to zero.
            vm.RangeDuration = TimeSpan.FromSeconds(-1);
            Assert.Equal(TimeSpan.Zero, vm.RangeDuration);
        }

        [Fact]
        public void Trim_NoMediaItem_GivesTheWholeDuration()
        {
            // With no item there is nothing to read, so the range covers the whole 60 seconds.
            var vm = new VideoTrimVM(null, TimeSpan.FromSeconds(60));

            Assert.Equal(TimeSpan.Zero, vm.RangeStart);
            Assert.Equal(TimeSpan.FromSeconds(60), vm.RangeDuration);
        }
    }

    /// <summary>
    /// Convert files: the target audio of a conversion takes the profile's values and falls back to the
    /// source stream's values where the profile leaves them open.
    /// </summary>
    public class RecodeTargetAudioTests
    {
        [Fact]
        public void ConvertAudio_OpenProfileValues_ComeFromTheStream()
        {
            // All four profile IDs are Unknown, so every target value comes from the stream.
            // Values off the list map to listed steps: 190000 gives BitRate_192000, 47000 gives
            // SamplingRate_48000, and 6 channels give Channel_5_1.
            var stream = new RecodeTestStream { Format = AudioEncoding.Ac3, BitRate = 190000, Channels = 6, SampleRate = 47000 };
            stream.AudioAttributes.AudioFormatID.ID = AudioEncoding.Unknown;
            stream.AudioAttributes.AudioBitRateID.ID = AudioBitRate.Unknown;
            stream.AudioAttributes.AudioChannelID.ID = AudioChannel.Unknown;
            stream.AudioAttributes.AudioSamplingRateID.ID = AudioSamplingRate.Unknown;

            var target = new AudioStreamAttributes(stream);

            Assert.Equal(AudioEncoding.Ac3, target.Encoding);
            Assert.Equal(AudioBitRate.BitRate_192000, target.BitRate);
            Assert.Equal(AudioChannel.Channel_5_1, target.Channels);
            Assert.Equal(AudioSamplingRate.SamplingRate_48000, target.SamplingRate);
        }

        [Fact]
        public void ConvertAudio_SetProfileValues_WinOverTheStream()
        {
            // Every profile ID is set here, so the stream's Ac3, 448000, 6-channel and 48000
            // values are all ignored.
            var stream = new RecodeTestStream { Format = AudioEncoding.Ac3, BitRate = 448000, Channels = 6, SampleRate = 48000 };
            stream.AudioAttributes.AudioFormatID.ID = AudioEncoding.Aac;
            stream.AudioAttributes.AudioBitRateID.ID = AudioBitRate.BitRate_128000;
            stream.AudioAttributes.AudioChannelID.ID = AudioChannel.Channel_Stereo;
            stream.AudioAttributes.AudioSamplingRateID.ID = AudioSamplingRate.SamplingRate_44100;

            var target = new AudioStreamAttributes(stream);

            Assert.Equal(AudioEncoding.Aac, target.Encoding);
            Assert.Equal(AudioBitRate.BitRate_128000, target.BitRate);
            Assert.Equal(AudioChannel.Channel_Stereo, target.Channels);
            Assert.Equal(AudioSamplingRate.SamplingRate_44100, target.SamplingRate);
        }
    }

    /// <summary>
    /// The common contracts (005) the jobs rest on: trim ranges and allowed encoder values.
    /// </summary>
    public class RecodeCommonContractsTests
    {
        /// <summary>
        /// First row: no end is set and the source is 90000 ms, so 90 - 30 = 60 seconds. Second
        /// row: an end is set, so the source length is not used, and 25 - 10 = 15 seconds.
        /// </summary>
        [Theory]
        [InlineData(30, -1, 90000, 60)]
        [InlineData(10, 25, 90000, 15)]
        public void Trim_TrimmedDuration_UsesOpenEndAsSourceLength(int startSeconds, int endSeconds, long durationMs, int expectedSeconds)
        {
            var range = new TrimRange { Start = TimeSpan.FromSeconds(startSeconds) };
            // A negative endSeconds leaves End at its default, which the first row shows behaves
            // as an open end.
            if (endSeconds >= 0)
            {
                range.End = TimeSpan.FromSeconds(endSeconds);
            }

            Assert.Equal(TimeSpan.FromSeconds(expectedSeconds), range.GetTrimmedDuration(durationMs));
        }

        /// <summary>
        /// Rows for a range from 8 to 64 in steps of 4: 14 is off the steps 8, 12, 16 and fails,
        /// and 65 is past the maximum and fails. 63 passes as the maximum of its range even though
        /// it is not on a step. With step 0, any value inside the range passes, such as 33. The
        /// all-zero range is expected to refuse even 0.
        /// </summary>
        [Theory]
        [InlineData(8, 64, 4, 14, false)]
        [InlineData(8, 63, 4, 63, true)]
        [InlineData(8, 64, 0, 33, true)]
        [InlineData(8, 64, 4, 65, false)]
        [InlineData(0, 0, 0, 0, false)]
        public void OutputSettings_IntRange_AllowsStepsAndEnds(int min, int max, int step, int value, bool expected)
        {
            Assert.Equal(expected, RangeHelpers.IsValueInRange(new SupportedValueRange<int>(min, max, step), value));
        }

        [Fact]
        public void ImportTree_Descendants_WalkDepthFirst()
        {
            // The tree is built by hand: root's first child is a, a's first child is a1, and b
            // follows a. Descendants therefore goes depth-first (a, a1, b), while
            // ImmediateChildren only follows Next from the first child (a, b).
            var root = new RecodeTestStream { Name = "root" };
            var a = new RecodeTestStream { Name = "a", Parent = root };
            var a1 = new RecodeTestStream { Name = "a1", Parent = a };
            var b = new RecodeTestStream { Name = "b", Parent = root };
            root.FirstChild = a;
            a.FirstChild = a1;
            a.Next = b;

            Assert.Equal(new[] { "a", "a1", "b" }, root.Descendants().Select(i => i.Name));
            Assert.Equal(new[] { "a", "b" }, root.ImmediateChildren().Select(i => i.Name));
        }
    }
}
