using System.Windows;
using System.Windows.Controls;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Helper;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// Shows the settings of a profile with its encoder and saves them as a new custom profile
    /// (CreatedProfile, in DeviceForCreatedProfile).
    /// </summary>
    public class EditProfileDlg : Window
    {
        private readonly RecodeBaseProfile _profile;
        private readonly RecodeDevice _device;
        private readonly MediaSourceType _mediaType;

        /// <param name="isJobProfile">True for a job list's profile (Edit profile), false for a new
        /// custom profile from Options; either is saved as a custom profile with Save as.</param>
        public EditProfileDlg(RecodeBaseProfile profile, RecodeDevice device, IEncoder encoder, MediaSourceType mediaType, Window owner, bool isJobProfile)
        {
            _profile = profile;
            _device = device;
            _mediaType = mediaType;
            Encoder = encoder;
            Title = StringLoader.Load("idsEditProfile");
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = owner ?? Application.Current.MainWindow;

            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = profile.ProfileName });
            panel.Children.Add(new TextBlock { Text = profile.ContainerID.ID + ", " + profile.VideoFormatID.ID + ", " + profile.Audio.AudioFormatID.ID });
            if (encoder != null)
            {
                panel.Children.Add(new TextBlock { Text = encoder.DumpSettings(false) });
            }
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Button saveAs = new Button { Content = StringLoader.Load("idsSaveAsProfile") };
            saveAs.Click += (s, e) => SaveAsProfile();
            buttons.Children.Add(saveAs);
            Button close = new Button { Content = StringLoader.Load("idsClose"), IsCancel = true };
            close.Click += (s, e) => Close();
            buttons.Children.Add(close);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public IEncoder Encoder { get; private set; }

        /// <summary>
        /// The profile saved with Save as (null when none was).
        /// </summary>
        public RecodeBaseProfile CreatedProfile { get; private set; }

        public RecodeDevice DeviceForCreatedProfile { get; private set; }

        /// <summary>
        /// Asks for the name and device and makes the custom profile.
        /// </summary>
        private void SaveAsProfile()
        {
            string name = _profile.ProfileName;
            RecodeDevice device = _device;
            if (!DeviceHelper.EnterProfileName(_mediaType, ref name, ref device, false))
            {
                return;
            }
            RecodeJobManager jobManager = Locator.Instance.JobStack.JobManager;
            RecodeBaseProfile existing = null;
            foreach (RecodeBaseProfile p in jobManager.AllBaseProfiles)
            {
                if (p.IsUserDefined && p.ProfileName == name)
                {
                    existing = p;
                }
            }
            if (existing != null)
            {
                jobManager.DeleteProfile(existing);
            }
            RecodeBaseProfile created = jobManager.GetNewProfile(name, _profile, device);
            if (created != null)
            {
                jobManager.SaveProfiles();
                CreatedProfile = created;
                DeviceForCreatedProfile = device;
                Close();
            }
        }
    }
}
