/*
 * Wraps one recode profile for display in a selectable list, tracking whether the current license
 * permits its video and audio codecs. When a codec is barred, ProfileIsAllowedByLicense looks
 * through the master profile's supported items for a permitted substitute, and records the
 * substitutes in _allowedVideoCodec and _allowedAudioCodec. Select then hands out either the
 * original profile or a copy with the substitutes applied, and switches the display name to the
 * customized form. CheckIfProfileIsSelectable must be re-run after the license state changes.
 */
using System.Windows.Threading;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Helper;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.Resources;
using System;

namespace Ellemex.Recode.ViewModels
{
    public class ProfilePresenter : NotifyPropertyBase
    {
        /// <summary>
        /// Format string that takes the profile's localized name as its single argument.
        /// </summary>
        private static readonly string CustomizedProfileName = StringLoader.Load("idsCustomizedProfileName");

        private string _name;
        private VideoEncoding _allowedVideoCodec;
        private AudioEncoding _allowedAudioCodec;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                ReportPropertyChanged("Name");
            }
        }

        // Contains the recode profile to be applied if this entry is selected in the list
        public RecodeBaseProfile ProfileInfo { get; private set; }

        private string MakeCustomizedName()
        {
            if (ProfileInfo == null)
            {
                return "";
            }
            return string.Format(CustomizedProfileName, ProfileInfo.LocalizedProfileName);
        }

        /// <summary>
        /// CustomMode is not stored anywhere; it is true exactly when Name equals the formatted
        /// customized name, so setting Name directly can change it.
        /// </summary>
        public bool CustomMode
        {
            get { return Name == MakeCustomizedName(); }
            set
            {
                Name = value ? MakeCustomizedName() : ProfileInfo.LocalizedProfileName;
            }
        }

        public bool AllowedByLicense { get; set; }

        public bool IsVisible { get; set; }

        // Updates the profile status w.r.t. the current license state
        // Needs to be called after the license state has changed
        public void CheckIfProfileIsSelectable(Dispatcher dispatcher)
        {
            // Runs only for profiles that are not allowed, and posts the work asynchronously to
            // the dispatcher, so the check completes after this method returns.
            if (!AllowedByLicense)
            {
                // If State is not allowed ERROR or allowed WARNING, show NAG.
                // Since the previews request for noag did not clear the license state, we need to make sure the nag is shown here.
                // Code below is adding possible nag when video or audio codec are restricted to not encodable.
                // Current license handling will set it to at least warning, so the nag is shown.
                dispatcher.BeginInvoke(new Action(() =>
                {
                    // The audio state is queried only when the video codec is not fully Allowed;
                    // its result is discarded.
                    if (EncoderLicenseHandling.GetVideoEncoderLicenseState(_allowedVideoCodec, true) != RecodeLimitationState.Allowed)
                    {
                        EncoderLicenseHandling.GetAudioEncoderLicenseState(_allowedAudioCodec, 0, true);
                    }
                }));
            }
        }
        
        /// <summary>
        /// When the profile is allowed but needed substitute codecs, the result is a new copy
        /// carrying the substitutes and the entry's name switches to the customized form. Otherwise
        /// the stored ProfileInfo itself is returned unchanged, including when it is not allowed.
        /// </summary>
        public RecodeBaseProfile Select()
        {
            if (AllowedByLicense)
            {
                if (ProfileInfo.VideoFormatID.ID != _allowedVideoCodec ||
                    ProfileInfo.Audio.AudioFormatID.ID != _allowedAudioCodec)
                {
                    var profileInfo = new RecodeBaseProfile();
                    profileInfo.CopyFrom(ProfileInfo);
                    profileInfo.VideoFormatID.ID = _allowedVideoCodec;
                    profileInfo.Audio.AudioFormatID.ID = _allowedAudioCodec;
                    CustomMode = true;
                    return profileInfo;
                }
            }
            
            return ProfileInfo;
        }

        public ProfilePresenter(RecodeBaseProfile profileInfo, RecodeBaseProfile masterProfileInfo, bool customMode = false)
        {
            ProfileInfo = profileInfo;
            // ProfileInfo must be assigned first, because the CustomMode setter reads
            // ProfileInfo.LocalizedProfileName.
            CustomMode = customMode;
            IsVisible = false;
            AllowedByLicense = ProfileIsAllowedByLicense(profileInfo, masterProfileInfo);
        }

        /// <summary>
        /// Starts from the profile's own codecs and stores any substitutes in the fields. With a
        /// null master profile it returns false before IsVisible is touched, so the entry stays
        /// invisible.
        /// </summary>
        private bool ProfileIsAllowedByLicense(RecodeBaseProfile profileInfo, RecodeBaseProfile masterProfile)
        {
            _allowedAudioCodec = profileInfo.Audio.AudioFormatID.ID;
            _allowedVideoCodec = profileInfo.VideoFormatID.ID;

            if (masterProfile == null)
            {
                return false;
            }

            bool videoOk = (EncoderLicenseHandling.GetVideoEncoderLicenseState(_allowedVideoCodec) != RecodeLimitationState.NotAllowedError);
            bool videoVisible = videoOk;
            if (!videoOk)
            {
                // Items are scanned in order and the first one whose LicenseLim is not
                // NotAllowedError becomes the substitute. Visibility becomes true if any item
                // visited up to that point is unblocked. For example, with items A (blocked,
                // error), B (unblocked, error) and C (blocked, warning), B makes the profile
                // visible and C is chosen.
                foreach (var videoProfileAttribute in masterProfile.VideoFormatID.SupportedItems)
                {
                    videoVisible |= !videoProfileAttribute.IsBlocked;
                    if (videoProfileAttribute.LicenseLim != RecodeLimitationState.NotAllowedError)
                    {
                        videoOk = true;
                        _allowedVideoCodec = videoProfileAttribute.ID;
                        break;
                    }
                }
            }

            bool audioOk = (EncoderLicenseHandling.GetAudioEncoderLicenseState(_allowedAudioCodec) != RecodeLimitationState.NotAllowedError);
            bool audioVisible = audioOk;
            if (!audioOk)
            {
                foreach (var audioProfileAttribute in masterProfile.Audio.AudioFormatID.SupportedItems)
                {
                    audioVisible |= !audioProfileAttribute.IsBlocked;
                    if (audioProfileAttribute.LicenseLim != RecodeLimitationState.NotAllowedError)
                    {
                        audioOk = true;
                        _allowedAudioCodec = audioProfileAttribute.ID;
                        break;
                    }
                }
            }

            // A profile is visible or allowed only when both the video and the audio side pass.
            IsVisible = videoVisible && audioVisible;
            return videoOk && audioOk;
        }
    }
}
