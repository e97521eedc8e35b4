/*
 * Code-behind for the save-as-profile tool window, which is owned by the application's main window
 * and bound to a supplied ProfileSaveAsDialogVM. IsCancel starts true and is cleared only when OK
 * is pressed and the view model accepts. Callers can therefore read it after the window closes to
 * tell a save from a cancel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using Ellemex.Recode.DomainModel;
using Ellemex.Recode.Recorder;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// Interaction logic for SaveAsProfileDlg.xaml
    /// </summary>
    public partial class SaveAsProfileDlg : Ellemex.Framework.UXLibrary.Controls.ToolWindow
    {
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal TextBlock cptSelectDevice;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal ComboBox cmbDevice;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal TextBlock cptEnterProfileName;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Button btnOK;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Button btnCancel;

        /// <summary>
        /// Stays true on every path that closes the window except an accepted OK.
        /// </summary>
        public bool IsCancel { get; set; }

        public SaveAsProfileDlg(ProfileSaveAsDialogVM newProfileVM)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;

            this.DataContext = newProfileVM;

            IsCancel = true;
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            ProfileSaveAsDialogVM vm = this.DataContext as ProfileSaveAsDialogVM;
            // If the view model returns false, the window stays open with IsCancel still true. If
            // the DataContext is not a ProfileSaveAsDialogVM, the check is skipped and the dialog
            // closes as accepted.
            if (vm != null && !vm.OnOK())
            {
                return;
            }

            IsCancel = false;
            Close();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ToolWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Focusing and selecting the name means the user's first keystrokes replace the
            // suggested text.
            txtProfileName.Focus();
            txtProfileName.SelectAll();
        }
    }
}
