using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Picks the devices and the preselected device and profile of a job list by its media type;
    /// the choices are kept in the options per media type (video files, audio files, discs).
    /// </summary>
    public static class RecodeDeviceSelector
    {
        /// <summary>
        /// The options of the media type: audio files, discs (DVD, BD, AVCHD), else video files.
        /// </summary>
        public static IStorableJobOptions GetOptionsInstance(MediaSourceType mediaType)
        {
            if (mediaType == MediaSourceType.Audio || mediaType == MediaSourceType.AudioCD)
            {
                return Locator.Options.AudioJobs;
            }
            // The video list's Video takes in discs as well as files: its options are the video jobs'.
            if ((mediaType & MediaSourceType.VideoFile) == 0 && (mediaType & (MediaSourceType.DVD | MediaSourceType.BD | MediaSourceType.AVCHD)) != 0)
            {
                return Locator.Options.DiscJobs;
            }
            return Locator.Options.VideoJobs;
        }

        public static ObservableCollection<DevicePresenter> CreateDeviceListForMediaType(MediaSourceType mediaType, RecodeJobManager jobManager)
        {
            ObservableCollection<DevicePresenter> devices = new ObservableCollection<DevicePresenter>();
            if (jobManager != null)
            {
                foreach (RecodeDevice device in DeviceHelper.SelectableDevices(jobManager, mediaType, false))
                {
                    devices.Add(new DevicePresenter(device, mediaType));
                }
            }
            return devices;
        }

        /// <summary>
        /// The device chosen last for the media type, else the first device; a device without a
        /// name when there is none.
        /// </summary>
        public static RecodeDevice GetDefaultDevice(RecodeJobManager jobManager, MediaSourceType mediaType)
        {
            IEnumerable<RecodeDevice> devices = jobManager != null ? DeviceHelper.SelectableDevices(jobManager, mediaType, false) : Enumerable.Empty<RecodeDevice>();
            string lastName = GetOptionsInstance(mediaType).LastSelectedDeviceName;
            return devices.FirstOrDefault(d => d.Name == lastName) ?? devices.FirstOrDefault() ?? new RecodeDevice();
        }

        public static string GetPreselectedProfileGUID(MediaSourceType mediaType)
        {
            return GetOptionsInstance(mediaType).PreselectedProfileGUID;
        }

        public static void SetPreselectedProfileGUID(MediaSourceType mediaType, string guid)
        {
            GetOptionsInstance(mediaType).PreselectedProfileGUID = guid;
        }

        public static ProfilePresenter GetProfilePresenterByGUID(IEnumerable<ProfilePresenter> profiles, string guid)
        {
            if (profiles == null || string.IsNullOrEmpty(guid))
            {
                return null;
            }
            return profiles.FirstOrDefault(p => p.ProfileInfo != null && string.Equals(p.ProfileInfo.GUID, guid, System.StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
