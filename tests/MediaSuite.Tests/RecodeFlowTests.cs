using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Helper;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.Utilities;
using Ellemex.Recode.ViewModels;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// Recode's profiles, job stack, hand-over and licence as the program runs them over the
    /// engine stand-in and the profiles it ships.
    /// </summary>
    [Collection("SharedProgramState")]
    public class RecodeFlowTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "RecodeFlowTests_" + Guid.NewGuid().ToString("N"));

        public RecodeFlowTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string UserProfilesFile
        {
            get { return Path.Combine(_folder, "Recode", "RecodeProfiles.xml"); }
        }

        /// <summary>
        /// Options and the job lists on a fresh install: the shipped profiles give a device with a
        /// profile for a disc import and for audio files, and the master custom profile.
        /// </summary>
        [Theory]
        [InlineData(MediaSourceType.DVD)]
        [InlineData(MediaSourceType.Audio)]
        public void FreshInstall_ShippedProfiles_GiveEachJobListADeviceWithAProfile(MediaSourceType mediaType)
        {
            RecodeDevice device = RecodeDeviceSelector.GetDefaultDevice(new RecodeJobManager(UserProfilesFile), mediaType);
            Assert.NotNull(device.GUID);
            Assert.NotEmpty(new DevicePresenter(device, mediaType).Profiles);
            Assert.NotNull(RecodeJobManager.MasterCustomProfile);
        }

        /// <summary>
        /// Options, custom profiles: a profile exported as the options export it is imported (as
        /// DoImportCustomProfile reads it) under its parent into a device, with its settings.
        /// </summary>
        [Fact]
        public void CustomProfiles_ExportedProfile_ImportsWithItsSettings()
        {
            var jobManager = new RecodeJobManager(UserProfilesFile);
            RecodeDevice device = jobManager.AllDevices[0];
            RecodeBaseProfile custom = jobManager.GetNewProfile("Mine", (RecodeBaseProfile)RecodeJobManager.MasterCustomProfile, device);
            custom.Audio.AudioFormatID.ID = AudioEncoding.Ac3;
            string file = Path.Combine(_folder, "Mine.xml");
            new XmlDoc(new XElement("RecodeBaseProfileUser", new XElement("BaseProfiles", custom.SaveToNode()))).Save(file, false);

            XmlDoc doc = new XmlDoc(file);
            Assert.True(doc.IsLoaded && doc.Xml.Name == "RecodeBaseProfileUser");
            RecodeBaseProfile imported = new RecodeBaseProfile(doc.GetElement("BaseProfiles/BaseProfile"));
            Assert.NotNull(jobManager.GetProfileByGUID(imported.ParentGUID));
            RecodeBaseProfile added = jobManager.GetNewProfile("Mine 2", imported, device);

            Assert.True(added.IsEqualTo(custom));
            Assert.Equal(AudioEncoding.Ac3, added.Audio.AudioFormatID.ID);
            Assert.Contains(added, device.BaseProfiles);
        }

        /// <summary>
        /// Options, custom profiles: a file with a value the engine doesn't know is refused (no
        /// parent, so the import reports it failed) instead of throwing.
        /// </summary>
        [Fact]
        public void CustomProfiles_FileWithUnknownValue_IsRefused()
        {
            XElement node = new RecodeBaseProfile { ParentGUID = "Parent" }.SaveToNode();
            node.Elements("Attribute").First(a => (string)a.Attribute("Name") == "VideoFormatID").SetAttributeValue("ID", "H_266");

            RecodeBaseProfile imported = new RecodeBaseProfile(node);

            Assert.True(string.IsNullOrEmpty(imported.ParentGUID));
            Assert.False(imported.IsAvailable);
        }

        /// <summary>
        /// Profiles: what the program saves when it closes (a custom profile, the master custom
        /// profile) is what the next start reads from the user's file.
        /// </summary>
        [Fact]
        public void Profiles_SavedOnClose_AreReadAtTheNextStart()
        {
            var jobManager = new RecodeJobManager(UserProfilesFile);
            RecodeBaseProfile custom = jobManager.GetNewProfile("Mine", jobManager.AllBaseProfiles.First(), jobManager.AllDevices[0]);

            jobManager.SaveProfiles();

            var next = new RecodeJobManager(UserProfilesFile);
            Assert.True(next.GetProfileByGUID(custom.GUID).IsEqualTo(custom));
            Assert.NotNull(RecodeJobManager.MasterCustomProfile);
        }

        /// <summary>
        /// Hand-over: a launch-info file naming a view the program doesn't have opens the default
        /// view, not a blank window.
        /// </summary>
        [Fact]
        public void HandOver_UnknownViewName_GivesTheDefaultView()
        {
            string path = Path.Combine(_folder, "job" + Ellemex.Recode.App.LAUNCH_INFO_XML);
            new XDocument(new XElement("LaunchInfo", new XAttribute("ViewMode", "MainViewMode.Nowhere"))).Save(path);

            Assert.Equal(Locator.HomeMode, LaunchInfoManager.Instance.GetViewModeFromXml(path, Locator.HomeMode));
        }

        /// <summary>
        /// Licence: a profile with no codec attributes asks the licence, which refuses, and the
        /// master's codecs are refused by the licence too.
        /// </summary>
        [Fact]
        public void Licence_ProfileWithoutCodecAttributes_IsRefused()
        {
            var profile = new RecodeBaseProfile { ProfileName = "Blank" };
            var master = new RecodeBaseProfile();
            master.VideoFormatID.SupportedItems.Add(ProfileAttributeItem<VideoEncoding>.Create(VideoEncoding.H_264));
            master.Audio.AudioFormatID.SupportedItems.Add(ProfileAttributeItem<AudioEncoding>.Create(AudioEncoding.Aac));

            Assert.False(new ProfilePresenter(profile, profile).AllowedByLicense);
            Assert.False(new ProfilePresenter(profile, master).AllowedByLicense);
        }
    }
}
