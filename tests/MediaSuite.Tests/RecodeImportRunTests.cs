using System;
using System.IO;
using System.Linq;
using System.Text;
using Ellemex.Framework.SmmAppConfig;
using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmContracts;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Encoding.PTT.MediaSource;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.JobProcessing;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.ViewModels;
using NMTTranscoderLib;
using NMTTranscoderLib.CoClasses;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// Recode's imports and runs, begun behind the licence check: a media file dropped on Home is
    /// read by the framework's metadata provider (through the data services) and opened by the
    /// transcoder into the job's media source; a DVD folder opens with its titles; the shipped
    /// profile gets its encoder; a run ends failed with its reason. The job lists and job view
    /// models derive from WPF types and don't load here, so the import tasks' steps are taken as
    /// they take them. The metadata container and the program's options (Locator.Options) are
    /// process-wide, so these tests share a collection with the other tests that use them.
    /// </summary>
    [Collection("SharedProgramState")]
    public class RecodeImportRunTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "RecodeImportRunTests_" + Guid.NewGuid().ToString("N"));

        public RecodeImportRunTests()
        {
            Directory.CreateDirectory(_folder);
            FrameworkTestConfiguration.Directory = _folder;
            var builder = new SmmDependencyBuilder();
            builder.OverrideDefaultConfig(typeof(FrameworkTestConfiguration));
            builder.CreateCompositionContainer(1, PolicyParameters.None);
        }

        public void Dispose()
        {
            SmmHelper.DestroyInstance();
            new SmmDependencyBuilder().Shutdown();
            Directory.Delete(_folder, true);
        }

        private static byte[] Chunk(string id, params byte[][] parts)
        {
            byte[] body = parts.SelectMany(p => p).ToArray();
            return Encoding.ASCII.GetBytes(id).Concat(BitConverter.GetBytes(body.Length)).Concat(body).ToArray();
        }

        private static byte[] Ints(params int[] values)
        {
            return values.SelectMany(BitConverter.GetBytes).ToArray();
        }

        private static byte[] Text(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        /// <summary>A 76-byte WAV file: 2 channels, 8000 Hz, 16 bit, 1 ms of silence.</summary>
        private string MakeWav()
        {
            string path = Path.Combine(_folder, "tone.wav");
            byte[] format = Ints(0x00020001, 8000, 32000, 0x00100004);
            File.WriteAllBytes(path, Chunk("RIFF", Text("WAVE"), Chunk("fmt ", format), Chunk("data", new byte[32])));
            return path;
        }

        /// <summary>A 224-byte AVI file: one 32 x 24 video stream of 25 frames at 25 fps.</summary>
        private string MakeAvi()
        {
            string path = Path.Combine(_folder, "clip.avi");
            byte[] mainHeader = Ints(40000, 0, 0, 0, 25, 0, 1, 0, 32, 24, 0, 0, 0, 0);
            byte[] streamHeader = Text("vidsMJPG").Concat(Ints(0, 0, 0, 1, 25, 0, 25, 0, 0, 0, 0, 0)).ToArray();
            byte[] bitmapInfo = Ints(40, 32, 24, 0x00180001).Concat(Text("MJPG")).Concat(Ints(0, 0, 0, 0, 0)).ToArray();
            byte[] streamList = Chunk("LIST", Text("strl"), Chunk("strh", streamHeader), Chunk("strf", bitmapInfo));
            File.WriteAllBytes(path, Chunk("RIFF", Text("AVI "), Chunk("LIST", Text("hdrl"), Chunk("avih", mainHeader), streamList)));
            return path;
        }

        /// <summary>
        /// The transcoder of an import, given the file or disc folder as the import tasks give it.
        /// </summary>
        private static INMTranscoder OpenInTranscoder(string path)
        {
            INMTranscoder transcoder = new NMTranscoderClass();
            TranscodeHelper.SetSource(transcoder, path);
            return transcoder;
        }

        /// <summary>
        /// Import (convert files): the program's metadata provider reads a file's streams through
        /// the data services.
        /// </summary>
        [Fact]
        public void ImportMedia_MadeFiles_ProviderReadsTheirStreams()
        {
            var provider = (IGlobalMetadataProvider)SmmHelper.GetInstance().GlobalMetadataProvider;
            var keys = new[] { PropertyKeyFactory.Create(PredefinedPropertyKey.DurationExact) };
            string avi = MakeAvi();
            string wav = MakeWav();

            IObjectMetadata video = provider.GetMetadata(new MediaPath(avi, false), keys, File.GetLastWriteTimeUtc(avi), GmdsUpdate.Immediate);
            IObjectMetadata audio = provider.GetMetadata(new MediaPath(wav, false), keys, File.GetLastWriteTimeUtc(wav), GmdsUpdate.Immediate);

            IPropertyContainer videoStream = video.GetStreamMetadata(0);
            IPropertyContainer audioStream = audio.GetStreamMetadata(0);
            Assert.Equal(1, video.StreamCount);
            Assert.Equal("VIDEO", videoStream.GetStringValue(PredefinedPropertyKey.StreamType));
            Assert.Equal(32, videoStream.GetDimension(PropertyKeyFactory.Create(PredefinedPropertyKey.StreamResolution)).Width);
            Assert.Equal(1000.0, video.GeneralMetadata.GetDoubleValue(PredefinedPropertyKey.DurationExact));
            Assert.Equal("AUDIO", audioStream.GetStringValue(PredefinedPropertyKey.StreamType));
            Assert.Equal(2, audioStream.GetInt32Value(PredefinedPropertyKey.NMTAcdLCP2ChannelNumber));
            Assert.Equal(8000, audioStream.GetInt32Value(PredefinedPropertyKey.NMTAcdLCP2SampleRate));
        }

        /// <summary>
        /// Import (convert files): the transcoder opens the file with a title whose items are the
        /// streams the file's metadata gives, in the same order, as the file's media source pairs
        /// them; the job the file lands in takes the file's name as its title. (The media source
        /// itself names its streams with the WPF string resources, which don't load here.)
        /// </summary>
        [Fact]
        public void ImportMedia_VideoAndAudioFiles_TranscoderItemsMatchTheirStreams()
        {
            foreach (string path in new[] { MakeAvi(), MakeWav() })
            {
                var job = new RecodeJob { MediaSourcePath = path };
                System.Drawing.Bitmap thumbnail;
                IObjectMetadata metadata = MetadataHelper.GetFileMetaDataAndThumbnail(path, MetadataHelper.PropertySets.All, out thumbnail);

                INMTranscoderItemConfigurator title = OpenInTranscoder(path).GetRootItemConfigurator().Descendants().First();
                string[] itemTypes = title.Descendants().Select(i => MetadataHelper.GetMetaInfoStringValue(i, "NMT.MetaData.Item.Type")).ToArray();

                Assert.Equal(Enumerable.Range(0, metadata.StreamCount).Select(i => metadata.GetStreamMetadata(i).GetStringValue(PredefinedPropertyKey.StreamType)), itemTypes);
                Assert.Single(itemTypes);
                Assert.Equal(Path.GetFileNameWithoutExtension(path), job.Title);
            }
        }

        /// <summary>
        /// Import (convert files): FileImportTask hands the file to the transcoder and to
        /// PttFileMediaSource.Create, whose source takes its length from its first title (and the
        /// file's length for an audio title without one), the title AddTitles makes of the
        /// transcoder's first item and the file's first stream. The title is made so here (Create
        /// itself names the streams with the WPF string resources, which don't load here): it has
        /// the file's length in milliseconds and its stream's kind, which the job list sums into
        /// its total length.
        /// </summary>
        [Fact]
        public void ImportMedia_VideoAndAudioFiles_TitleHasTheFilesLengthAndStreamKind()
        {
            foreach (var file in new[] { Tuple.Create(MakeAvi(), "VIDEO"), Tuple.Create(MakeWav(), "AUDIO") })
            {
                System.Drawing.Bitmap thumbnail;
                IObjectMetadata metadata = MetadataHelper.GetFileMetaDataAndThumbnail(file.Item1, MetadataHelper.PropertySets.All, out thumbnail);
                INMTranscoderItemConfigurator root = OpenInTranscoder(file.Item1).GetRootItemConfigurator();
                long length = (long)metadata.GeneralMetadata.GetDoubleValue(PredefinedPropertyKey.DurationExact);

                var title = new PttFileStreamContainer(metadata.GetStreamMetadata(0), root.GetChildItemConfigurator(root.GetChildItemId(0)), null, null, PttFileMediaSource.RootTitleName + 0);

                Assert.True(length > 0);
                Assert.Equal(length, title.Duration);
                Assert.Equal(file.Item2, title.StreamType);
            }
        }

        /// <summary>
        /// Output settings: the shipped video profile gets an encoder from the transcoder, which
        /// keeps the settings written to it.
        /// </summary>
        [Fact]
        public void OutputSettings_ShippedProfile_GetsAnEncoderKeepingItsSettings()
        {
            RecodeBaseProfile profile = new RecodeJobManager(Path.Combine(_folder, "RecodeProfiles.xml")).AllDevices[0].BaseProfiles[0];

            EncoderContainer container = EncoderContainer.CreateEncoderContainer(profile, null);
            bool qualitySet = container.Default.Video.Quality.SetValueIfSupported(0.5);

            Assert.True(qualitySet);
            Assert.Equal(0.5, container.Default.Video.Quality.Value);
        }

        /// <summary>
        /// Output settings: the quality slider's standard value (0.5 of 0 to 1) gives a bit rate
        /// between the low and the very good presets' (bits per pixel and frame).
        /// </summary>
        [Fact]
        public void OutputSettings_StandardQuality_GivesABitrateWithinThePresets()
        {
            RecodeBaseProfile profile = new RecodeJobManager(Path.Combine(_folder, "RecodeProfiles.xml")).AllDevices[0].BaseProfiles[0];
            profile.OutputSizeTypeID.ID = OutputSizeTypes.Quality;
            profile.VideoQuality = 0.5;
            IEncoder encoder = EncoderContainer.CreateEncoderContainer(profile, null).Default;
            encoder.Video.Width.SetValueIfSupported(640);
            encoder.Video.Height.SetValueIfSupported(480);
            encoder.Video.Framerate.SetValueIfSupported(25.0);

            encoder.SetVideoBitrate(profile);

            double bitsPerPixel = encoder.Video.Bitrate.Value / (640.0 * 480 * 25);
            Assert.InRange(bitsPerPixel, EncoderQuality.BitsPerPixelMap[EncoderQuality.QualityFactor.Low], EncoderQuality.BitsPerPixelMap[EncoderQuality.QualityFactor.VeryGood]);
        }

        /// <summary>
        /// Output settings: with Fit ticked (JobListVMBase.IsFitToTarget sets FitToTargetSize), a
        /// fit-to-target size picked from the list (ViewFactory.SetAttributeItem sets the
        /// attribute's ID) reaches the encoder's target size.
        /// </summary>
        [Fact]
        public void OutputSettings_FitToTargetSizePicked_BecomesTheEncodersTargetSize()
        {
            RecodeBaseProfile profile = new RecodeJobManager(Path.Combine(_folder, "RecodeProfiles.xml")).AllDevices[0].BaseProfiles[0];
            profile.OutputSizeTypeID.ID = OutputSizeTypes.FitToTargetSize;
            profile.OutputFitToTargetSizeID.ID = OutputFitToTargetSize.FAT32;
            IEncoder encoder = EncoderContainer.CreateEncoderContainer(profile, null).Default;

            encoder.SetEncoderProperties(profile, null);

            Assert.Equal(4092L * 1024 * 1024, encoder.TargetSize.Value);
        }

        /// <summary>
        /// Output settings: the video list's profile, as the job list takes it from its device,
        /// has a master profile whose quality, fit-to-target size and split size attributes hold
        /// the values those lists show (ViewFactory.EncoderIndependantView's source), on a fresh
        /// install and after the profiles are saved and read again.
        /// </summary>
        [Fact]
        public void OutputSettings_VideoProfile_MasterProfileListsQualitiesAndSizes()
        {
            string file = Path.Combine(_folder, "RecodeProfiles.xml");
            new RecodeJobManager(file).SaveProfiles();

            foreach (RecodeJobManager manager in new[] { new RecodeJobManager(null), new RecodeJobManager(file) })
            {
                RecodeDevice device = RecodeDeviceSelector.GetDefaultDevice(manager, MediaSourceType.Video);
                RecodeBaseProfile master = RecodeJobManager.GetMasterProfile(new DevicePresenter(device, MediaSourceType.Video).Profiles[0].ProfileInfo);

                Assert.Equal(new[] { OutputSizeTypes.FitToTargetSize, OutputSizeTypes.VeryGood, OutputSizeTypes.Good, OutputSizeTypes.Moderate, OutputSizeTypes.Low, OutputSizeTypes.Quality }, master.OutputSizeTypeID.SupportedItems.Select(i => i.ID));
                Assert.Equal(9, master.OutputFitToTargetSizeID.SupportedItems.Count);
                Assert.Equal(new[] { 8089, 4403, 4092, 2048, 1024, 700 }, master.OutputSplitSizeID.SupportedItems.Select(i => i.NumValue));
            }
        }

        /// <summary>
        /// Rip discs: a DVD folder opens with a title for each title set of VIDEO_TS.
        /// </summary>
        [Fact]
        public void RipDiscs_DvdFolder_OpensWithATitleForEachTitleSet()
        {
            string dvd = Path.Combine(_folder, "DVD");
            Directory.CreateDirectory(Path.Combine(dvd, "VIDEO_TS"));
            foreach (string name in new[] { "VIDEO_TS.VOB", "VTS_01_0.VOB", "VTS_01_1.VOB", "VTS_02_1.VOB" })
            {
                File.WriteAllBytes(Path.Combine(dvd, "VIDEO_TS", name), new byte[1]);
            }

            var source = new PttDvdMediaSource(new NMTVideoDvdClass(), OpenInTranscoder(dvd), dvd);

            Assert.Equal(new[] { "VTS_01", "VTS_02" }, source.MediaTitles(false).Select(t => t.Name));
            Assert.Same(source.MediaTitles(false).First(), source.MainTitle);
        }

        /// <summary>
        /// Rip discs: a title of a DVD folder whose title sets hold no video stream gives an empty
        /// auto-detected crop.
        /// </summary>
        [Fact]
        public void RipDiscs_DvdTitleWithoutVideo_AutoDetectedCropIsEmpty()
        {
            string dvd = Path.Combine(_folder, "DVD");
            Directory.CreateDirectory(Path.Combine(dvd, "VIDEO_TS"));
            File.WriteAllBytes(Path.Combine(dvd, "VIDEO_TS", "VTS_01_1.VOB"), new byte[1]);

            var source = new PttDvdMediaSource(new NMTVideoDvdClass(), OpenInTranscoder(dvd), dvd);
            IStreamContainer title = source.MediaTitles(false).First();

            CropRect crop = title.GetAutoDetectedCrop();
            Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { crop.Left, crop.Top, crop.Right, crop.Bottom });
        }

        /// <summary>
        /// Queue and run jobs: the transcoder holds no codecs, so the run of an imported file ends
        /// failed with the engine's reason (no encoder could be loaded), and no file is written.
        /// </summary>
        [Fact]
        public void RunJobs_ImportedFile_RunEndsFailedWithItsReasonAndNoFile()
        {
            INMTranscoder transcoder = OpenInTranscoder(MakeAvi());
            string target = Path.Combine(_folder, "out", "clip.mp4");
            INMTranscoderItemConfigurator title = transcoder.GetRootItemConfigurator().Descendants().First();
            OptionsHelper.SetOutputFileName(title.GetItemOptions(), target, false);
            TranscodeHelper.SetTargetFolder(transcoder, Path.GetDirectoryName(target));

            transcoder.StartTranscoder();

            INMTranscoderProgress progress = transcoder.GetTranscoderProgress();
            Assert.Equal(NMT_PROGRESS_JOBSTATE.NMT_Progress_Failed, progress.GetJobState());
            Assert.Equal(NMT_ErrorCode.NMT_Err_Cannot_Load_Encoder_Interface, OptionsHelper.GetErrorCode(progress.GetProgressOptions()));
            Assert.False(File.Exists(target));
        }
    }
}
