/*
 * Wraps one RecodeDevice for one media type so a job list can offer it as a choice. The
 * constructor fills Profiles at once through ResetProfiles, which can be called again to rebuild
 * the list. Selection is written through to the wrapped device, while CurrentProfile is held only
 * here.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Helper;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// A device in a job list's device choice, with the profiles it offers for the list's media
    /// type.
    /// </summary>
    public class DevicePresenter : NotifyPropertyBase
    {
        private bool _isSelected;
        private ProfilePresenter _currentProfile;

        public DevicePresenter(RecodeDevice device, MediaSourceType mediaType)
        {
            RecodeDevice = device;
            MediaType = mediaType;
            Profiles = new ObservableCollection<ProfilePresenter>();
            ResetProfiles();
        }

        public RecodeDevice RecodeDevice { get; private set; }
        public MediaSourceType MediaType { get; private set; }

        public string GUID
        {
            get { return RecodeDevice.GUID; }
        }

        public string Name
        {
            get { return RecodeDevice.Name; }
        }

        public string LocalizedName
        {
            get { return RecodeDevice.LocalizedName; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // The selection is also stored on the shared RecodeDevice, so it holds beyond this
                // presenter; a change is reported even when the value is the same.
                RecodeDevice.IsSelected = value;
                ReportPropertyChanged("IsSelected");
            }
        }

        public ObservableCollection<ProfilePresenter> Profiles { get; private set; }

        public ProfilePresenter CurrentProfile
        {
            get { return _currentProfile; }
            set
            {
                _currentProfile = value;
                ReportPropertyChanged("CurrentProfile");
            }
        }

        /// <summary>
        /// Rebuilds the profile list from the device's profiles that support the media type (all
        /// profiles when a profile names no media type).
        /// </summary>
        public void ResetProfiles()
        {
            // CurrentProfile is left as it is, so after a rebuild it may refer to a presenter no
            // longer in Profiles.
            Profiles.Clear();
            foreach (RecodeBaseProfile profile in RecodeDevice.BaseProfiles)
            {
                // A profile matches when any of its supported types shares at least one flag bit
                // with MediaType; an empty list counts as supporting every type.
                if (profile.SupportedMediaTypes.Count == 0 || profile.SupportedMediaTypes.Any(t => (t & MediaType) != 0))
                {
                    // Each rebuild makes new presenters, each paired with the master profile the
                    // job manager returns for it.
                    Profiles.Add(new ProfilePresenter(profile, RecodeJobManager.GetMasterProfile(profile)));
                }
            }
            ReportPropertyChanged("Profiles");
        }

        public override string ToString()
        {
            // Only a null LocalizedName falls back to Name; an empty one is returned as it is.
            return LocalizedName ?? Name;
        }
    }
}
