/*
 * A profile-copy dialog. The caller sets JobManager to fill the device list and CustomProfile to
 * prefill the name, shows the dialog, and after a true result reads NewProfileName and
 * SelectedDevice. OK only accepts when a name and a device are both present.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Helper;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// Copies a custom profile to a device under a new name; true from ShowDialog on OK.
    /// </summary>
    public class CopyCustomProfileDlg : Window
    {
        private readonly TextBox _name = new TextBox { MinWidth = 200 };
        private readonly ComboBox _devices = new ComboBox();
        private RecodeJobManager _jobManager;
        private RecodeBaseProfile _customProfile;

        public CopyCustomProfileDlg()
        {
            Title = StringLoader.Load("idsCopyCustomProfile");
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Button ok = new Button { Content = StringLoader.Load("idsOk"), IsDefault = true };
            ok.Click += (s, e) =>
            {
                // With an empty name or no selected device, the click does nothing and the dialog
                // stays open without any message.
                if (!string.IsNullOrEmpty(_name.Text) && _devices.SelectedItem != null)
                {
                    DialogResult = true;
                }
            };
            // IsCancel closes the dialog with a false DialogResult when it is shown modally.
            Button cancel = new Button { Content = StringLoader.Load("idsCancel"), IsCancel = true };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(_devices);
            panel.Children.Add(_name);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public RecodeJobManager JobManager
        {
            get { return _jobManager; }
            set
            {
                _jobManager = value;
                // Setting JobManager replaces the whole device list with the selectable live
                // devices of that manager; the order of the setters does not matter, because they
                // fill separate controls.
                _devices.ItemsSource = DeviceHelper.SelectableDevices(value, MediaSourceType.LiveDevice, true).ToList();
                // Each device is shown by its LocalizedName.
                _devices.DisplayMemberPath = "LocalizedName";
            }
        }

        public RecodeBaseProfile CustomProfile
        {
            get { return _customProfile; }
            set
            {
                _customProfile = value;
                // A null profile clears the name box; otherwise the copy starts under the source
                // profile's own name, which the user is expected to change.
                _name.Text = value != null ? value.ProfileName : string.Empty;
            }
        }

        public string NewProfileName
        {
            get { return _name.Text; }
        }

        public RecodeDevice SelectedDevice
        {
            // Returns null when nothing is selected.
            get { return _devices.SelectedItem as RecodeDevice; }
        }
    }
}
