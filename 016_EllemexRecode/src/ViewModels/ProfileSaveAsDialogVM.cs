using System.Collections.Generic;
using System.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Dialogs;
using Ellemex.Recode.Helper;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// The save-as-profile dialog: the name of the new profile and the device it goes to. A name
    /// that is taken asks whether to overwrite (ProfileExistsDlg).
    /// </summary>
    public class ProfileSaveAsDialogVM : NotifyPropertyBase
    {
        private readonly RecodeJobManager _jobManager;

        public ProfileSaveAsDialogVM(RecodeJobManager jobManager, MediaSourceType mediaType, string name, RecodeDevice device, bool deviceFixed)
        {
            _jobManager = jobManager;
            NewProfileName = name;
            SelectedDevice = device;
            IsDeviceFixed = deviceFixed;
            Devices = DeviceHelper.SelectableDevices(jobManager, mediaType, true).ToList();
        }

        public string NewProfileName { get; set; }
        public RecodeDevice SelectedDevice { get; set; }
        public bool IsDeviceFixed { get; private set; }
        public List<RecodeDevice> Devices { get; private set; }

        /// <summary>
        /// True when the name of an existing profile is to be overwritten.
        /// </summary>
        public bool Overwrite { get; private set; }

        /// <summary>
        /// Checks the input: a name and a device are needed; a taken name is accepted only when the
        /// user chooses to overwrite.
        /// </summary>
        public bool OnOK()
        {
            if (string.IsNullOrEmpty(NewProfileName) || SelectedDevice == null)
            {
                RecodeMessageBox.ShowLocalized("idsDlgMessageNotAllFieldsSet", "idsDlgCaptionError");
                return false;
            }
            Overwrite = false;
            if (_jobManager != null && !_jobManager.IsUniqueProfileName(NewProfileName))
            {
                ProfileExistsDlg dlg = new ProfileExistsDlg();
                dlg.ShowDialog();
                if (dlg.Result != InteractionResult.OK)
                {
                    return false;
                }
                Overwrite = true;
            }
            return true;
        }
    }
}
