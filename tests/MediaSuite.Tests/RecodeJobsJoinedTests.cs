using System.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Helper;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.ViewModels;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// Convert files: a video file imported into the job list takes the device list of
    /// its media type, the device chosen last (else the first) and that device's profiles, as
    /// the job list's Initialize does. The job list and job view models derive from WPF types
    /// and don't load here, so the devices come from the job manager through the selector.
    /// </summary>
    [Collection("SharedProgramState")]
    public class RecodeConvertFilesDeviceTests
    {
        private static RecodeDevice AddDevice(RecodeJobManager manager, string name, MediaSourceType mediaType)
        {
            var profile = new RecodeBaseProfile { ProfileName = name + " profile" };
            profile.SupportedMediaTypes.Add(mediaType);
            var device = new RecodeDevice { Name = name, LocalizedName = name, GUID = name + "-guid" };
            device.BaseProfiles.Add(profile);
            manager.AllDevices.Add(device);
            return device;
        }

        [Theory]
        [InlineData("TV", "TV", "TV profile")]
        [InlineData("Gone", "PC", "MP4 (H.264, AAC)")]
        public void ConvertFiles_ImportedVideoFile_TakesTheLastChosenDeviceElseTheFirstAndItsProfile(string lastChosen, string expected, string expectedProfile)
        {
            // The shipped profiles file gives the first device (PC); a second one is added.
            var manager = new RecodeJobManager(null);
            AddDevice(manager, "Speaker", MediaSourceType.Audio);
            AddDevice(manager, "TV", MediaSourceType.Video);
            string previous = Locator.Options.VideoJobs.LastSelectedDeviceName;
            try
            {
                Locator.Options.VideoJobs.LastSelectedDeviceName = lastChosen;

                var devices = RecodeDeviceSelector.CreateDeviceListForMediaType(MediaSourceType.Video, manager);
                RecodeDevice defaultDevice = RecodeDeviceSelector.GetDefaultDevice(manager, MediaSourceType.Video);
                DevicePresenter current = devices.Single(d => d.RecodeDevice.GUID == defaultDevice.GUID);

                Assert.Equal(new[] { "PC", "TV" }, devices.Select(d => d.Name));
                Assert.Equal(expected, current.Name);
                Assert.Equal(expectedProfile, current.Profiles.Single().Name);
            }
            finally
            {
                Locator.Options.VideoJobs.LastSelectedDeviceName = previous;
            }
        }
    }
}
