using System.Collections.Generic;
using System.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Dialogs;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Devices and file extensions for the job lists.
    /// </summary>
    public static class DeviceHelper
    {
        /// <summary>
        /// The devices that have a profile for the media type (LiveDevice: every device);
        /// includeUserDefined false leaves out devices the user created that have no profile.
        /// </summary>
        public static IEnumerable<RecodeDevice> SelectableDevices(RecodeJobManager jobManager, MediaSourceType mediaType, bool includeUserDefined)
        {
            if (jobManager == null)
            {
                return Enumerable.Empty<RecodeDevice>();
            }
            return jobManager.AllDevices.Where(d =>
                mediaType == MediaSourceType.LiveDevice
                || d.BaseProfiles.Any(p => p.SupportedMediaTypes.Count == 0 || p.SupportedMediaTypes.Any(t => (t & mediaType) != 0))
                || (includeUserDefined && d.IsUserDefined)).ToList();
        }

        /// <summary>
        /// The file extension of a container format, without the dot ("mp4").
        /// </summary>
        public static string Ext(ContainerFormats container)
        {
            switch (container)
            {
                case ContainerFormats.ThreeGP:
                    return "3gp";
                case ContainerFormats.NMMOV:
                    return "mov";
                case ContainerFormats.Unknown:
                    return string.Empty;
                default:
                    return container.ToString().ToLowerInvariant();
            }
        }

        /// <summary>
        /// Asks for the name (and the device) of a new profile; false when cancelled.
        /// </summary>
        public static bool EnterProfileName(MediaSourceType mediaType, ref string name, ref RecodeDevice device, bool deviceFixed)
        {
            ViewModels.ProfileSaveAsDialogVM vm = new ViewModels.ProfileSaveAsDialogVM(Locator.Instance.JobStack.JobManager, mediaType, name, device, deviceFixed);
            SaveAsProfileDlg dlg = new SaveAsProfileDlg(vm);
            dlg.ShowDialog();
            if (dlg.IsCancel)
            {
                return false;
            }
            name = vm.NewProfileName;
            device = vm.SelectedDevice;
            return true;
        }
    }
}
