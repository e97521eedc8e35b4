/*
 * A modal tool window where the user picks a disc format and, for AVCHD or DVD, a medium or
 * variant. Each format is a radio button whose Tag is a ProjectType, and the medium or variant
 * comes from a combo box. The DiscFormatDlgType passed to the constructor decides whether OK
 * creates a new project or switches the open project's format. The constructor reads license
 * permissions and limits once into flags exposed as properties, and the dialog is its own
 * DataContext. For a switch, the SwitchDiscFormat command runs on a BackgroundWorker behind a
 * modal progress dialog, and DiscFormatSwitched is sent only when it succeeds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using SelleVan.Common;
using SelleVan.NVResources;
using System.ComponentModel;
using SelleVan.EditingUI;
using System.Windows.Threading;
using Ellemex.License;


namespace SelleVan
{
    /// <summary>
    /// Interaction logic for DiscFormatSelectionDlg.xaml
    /// </summary>
    public partial class DiscFormatSelectionDlg : Ellemex.Framework.UXLibrary.Controls.ToolWindow
    {
        #region Dependency properties

        /// <summary>
        /// Defaults to Type_DVDVideo, so OK acts on DVD-Video unless a checked radio button has
        /// changed it.
        /// </summary>
        public static readonly DependencyProperty SelectedProjectTypeProperty = DependencyProperty.Register(
            "SelectedProjectType", typeof(ProjectType), typeof(DiscFormatSelectionDlg), new UIPropertyMetadata(ProjectType.Type_DVDVideo));

        public ProjectType SelectedProjectType
        {
            get { return (ProjectType)GetValue(SelectedProjectTypeProperty); }
            set { SetValue(SelectedProjectTypeProperty, value); }
        }

        #endregion Dependency properties

        #region Properties

        /// <summary>
        /// Init sets this to WriteToDisc. OK and the switch worker pass its integer value as the
        /// second command argument for AVCHD.
        /// </summary>
        private AVCHDMedium_Mode _avchdMode;
        public AVCHDMedium_Mode AVCHDMode
        {
            set { _avchdMode = value; }
            get { return _avchdMode; }
        }
        /// <summary>
        /// Holds one of the DVDOptions display strings. OK compares it with Strings.StartPageDVD
        /// and Strings.StartPageminiDVD and treats any other value as an editable-DVD entry.
        /// </summary>
        private string _dvdMode;
        public string DVDMode
        {
            set { _dvdMode = value; }
            get { return _dvdMode; }
        }

        private ObservableCollection<AVCHDMedium_Mode> _avchdOptions;
        public ObservableCollection<AVCHDMedium_Mode> AVCHDOptions
        {
            get
            {
                if (_avchdOptions == null)
                {
                    // Built once on first read, with the four media in this fixed order. Later
                    // reads return the same collection.
                    _avchdOptions = new ObservableCollection<AVCHDMedium_Mode> { AVCHDMedium_Mode.AVCHDMM_WriteToDisc, AVCHDMedium_Mode.AVCHDMM_WriteToFolder, AVCHDMedium_Mode.AVCHDMM_WriteToMemoryStick, AVCHDMedium_Mode.AVCHDMM_WriteToSDCard };
                }

                return _avchdOptions;
            }
        }

        private ObservableCollection<string> _dvdOptions;
        /// <summary>
        /// Built once on first read, so its entries reflect the permissions, dialog type and DVD
        /// drives present at that moment. It depends on _type, which the constructor sets before
        /// InitializeComponent.
        /// </summary>
        public ObservableCollection<string> DVDOptions
        {
            get
            {
                if (_dvdOptions == null)
                {
                    _dvdOptions = new ObservableCollection<string>();
                    if (DocTypePermission.IsDVDVideoEnabled())
                    {
                        _dvdOptions.Add(Strings.StartPageDVD);
                    }
                    // Editable-DVD entries are offered only when creating a new project and only
                    // with the DVD-VR permission.
                    if (_type == DiscFormatDlgType.NewProject && DocTypePermission.IsDVDVREnabled())
                    {
                        //only dlgtype = CreateProject it will enable DVD vr
                        var driveInfos = AMCMethods.ExpressFunc.GetDeviceNameList(ExEllemexDeviceType.PATH_Hardware_DVD, "DISC");
                        // One drive gives its DriveLetter followed by the editable-DVD text.
                        // Several drives each get their device name appended in parentheses so the
                        // entries differ. No drive adds nothing.
                        if (driveInfos.Count == 1)
                        {
                            _dvdOptions.Add(driveInfos[0].DriveLetter + Strings.StartPageEditableDVD);
                        }
                        else if (driveInfos.Count > 1)
                        {
                            foreach (DeviceInfo deviceInfo in driveInfos)
                            {
                                _dvdOptions.Add(deviceInfo.DriveLetter + string.Format("{0} ({1})", Strings.StartPageEditableDVD, deviceInfo.DeviceName));
                            }
                        }
                    }
                    if (DocTypePermission.IsMiniDVDEnabled())
                    {
                        _dvdOptions.Add(Strings.StartPageminiDVD);
                    }
                }
                return _dvdOptions;
            }
        }
        /// <summary>
        /// truth mean permission to create
        /// </summary>
        public bool IsDVDVideoEnabled { get; private set; }
        /// <summary>
        /// Init fills these flags once. OK reads the Limited ones, which come from whether the
        /// license shows an upgrade icon for that format, to decide whether the dialog closes.
        /// </summary>
        public bool IsAVCHDEnabled { get; private set; }
        public bool IsBluRayEnabled { get; private set; }
        public bool IsSuperVCDEnabled { get; private set; }
        public bool IsVCDEnabled { get; private set; }
        public bool IsAVCHDLimited { get; private set; }
        public bool IsBluRayLimited { get; private set; }
        public bool IsDVDVideoLimited { get; private set; }


        #endregion Properties

        #region Construct and CallBack

        /// <summary>
        /// Order matters here. _type must be set before DVDOptions is read, and Init must fill the
        /// flags before InitializeComponent builds the view against this DataContext.
        /// </summary>
        public DiscFormatSelectionDlg(DiscFormatDlgType type)
        {
            _type = type;
            Init();
            DataContext = this;
            this.InitializeComponent();
            Owner = AppSolution.MainWindow;
        }

        #region Construct

        /// <summary>
        /// Call back to set width of comboboxes. Here we set only for one time; it will fail to update the width after language switch while window is still open
        /// For other comboboxes defined in other dialogs, follow this way
        /// </summary>
        private void OnDialogLoaded(Object sender, RoutedEventArgs e)
        {
            // Gives both combo boxes the wider actual width, so 120 and 150 both become 150.
            // Nothing changes when the widths already match or the larger one is 0.
            if (this.AVCHDOptionsComboBox != null && this.DVDOptionsComboBox != null &&
                this.AVCHDOptionsComboBox.ActualWidth != this.DVDOptionsComboBox.ActualWidth)
            {
                double maxWidth = Math.Max(this.AVCHDOptionsComboBox.ActualWidth, this.DVDOptionsComboBox.ActualWidth);
                if (maxWidth > 0)
                {
                    this.AVCHDOptionsComboBox.Width = this.DVDOptionsComboBox.Width = maxWidth;
                }
            }
        }


        private void Init()
        {
            _avchdMode = AVCHDMedium_Mode.AVCHDMM_WriteToDisc;
            _dvdMode = Strings.StartPageDVD;
            IsAVCHDEnabled = DocTypePermission.IsAVCHDEnabled();
            IsBluRayEnabled = DocTypePermission.IsBluRayEnabled();
            IsDVDVideoEnabled = DocTypePermission.IsDVDVideoEnabled();
            // A limitation value of 0 is read as unavailable. VCD needs MaxDurationVcd to be
            // nonzero, while Super VCD needs both values nonzero.
            int vcdAble = LicenseHelper.GetLimitationGlobalValue(LicenseLimitationId.MaxDurationVcd, false);
            int superVcdAble = LicenseHelper.GetLimitationGlobalValue(LicenseLimitationId.MaxDurationSvcdVcdSpeedBurn, false);
            IsSuperVCDEnabled = superVcdAble != 0 && vcdAble != 0;
            IsVCDEnabled = (vcdAble != 0);

            // The DVD-Video limit flag is read from the MaxDurationSvcdVcdSpeedBurn limitation,
            // not a DVD-specific one.
            IsAVCHDLimited = LicenseHelper.IsShowUpgradeIcon(LicenseLimitationId.MaxDurationAVCHD);
            IsBluRayLimited = LicenseHelper.IsShowUpgradeIcon(LicenseLimitationId.MaxDurationBd25);
            IsDVDVideoLimited = LicenseHelper.IsShowUpgradeIcon(LicenseLimitationId.MaxDurationSvcdVcdSpeedBurn);

            // Reset so a switch counts as failed until the worker stores a successful result.
            _switchDiscFormatSucceed = false;

        }

        #endregion Construct

        #region Private Methods

        /// <summary>
        /// The checked radio button's Tag is the project type the OK button creates.
        /// </summary>
        private void DiscFormatButton_Checked(object sender, RoutedEventArgs e)
        {
            // Runs for whichever format radio button becomes checked. Its Tag must be a
            // ProjectType, or the cast throws.
            SelectedProjectType = (ProjectType)((FrameworkElement)sender).Tag;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            bool bShowFlyout = false;
            // Only AVCHD, Blu-ray (BDMV) and DVD-Video can count as limited, each by its own flag.
            // Any other format never does.
            if ((SelectedProjectType == ProjectType.Type_AVCHD && IsAVCHDLimited) ||
                (SelectedProjectType == ProjectType.Type_BDMV && IsBluRayLimited) ||
                (SelectedProjectType == ProjectType.Type_DVDVideo && IsDVDVideoLimited))
            {
                bShowFlyout = true;
            }
          

            // When the selection is not limited, the dialog closes with DialogResult true. The
            // dispatch on _type below follows in either case.
            if (!bShowFlyout)
            {
                //case 1. not limit duration but only limit function  
                this.DialogResult = true;
                this.Close();
            }           

            //Burn directly
            if (_type == DiscFormatDlgType.NewProject)
            {
                if (SelectedProjectType == ProjectType.Type_AVCHD)
                {
                    // Each AVCHD medium logs its own level-3 analytics event before the shared
                    // level-2 and level-1 events.
                    switch (AVCHDMode)
                    {
                        case AVCHDMedium_Mode.AVCHDMM_WriteToDisc:
                            GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - DVD", "Burn AVCHD", "Home screen");
                            break;
                        case AVCHDMedium_Mode.AVCHDMM_WriteToFolder:
                            GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - Hard Drive folder", "Burn AVCHD", "Home screen");
                            break;
                        case AVCHDMedium_Mode.AVCHDMM_WriteToMemoryStick:
                            GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - Memory Stick", "Burn AVCHD", "Home screen");
                            break;
                        case AVCHDMedium_Mode.AVCHDMM_WriteToSDCard:
                            GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - SD Card", "Burn AVCHD", "Home screen");
                            break;
                    }
                    GAnalyticsHelper.Instance.TrackEvent("Level 2", "Burn AVCHD", "Burn Video Disc", "Home screen");
                    GAnalyticsHelper.Instance.TrackEvent("Level 1", "Burn Video Disc", "General", "Home screen");
                    // The project type and the medium travel as their integer values packed into
                    // the two IntPtr arguments.
                    AMCMethods.CommandHandler(AMCCommandId.CreateNewProject, (IntPtr)(int)SelectedProjectType, (IntPtr)(int)AVCHDMode);
                }
                else if (SelectedProjectType == ProjectType.Type_DVDVideo)
                {
                    // DVDMode is matched by string equality against the localized texts, so it
                    // must be one of the DVDOptions entries built from the same Strings values.
                    if (DVDMode == Strings.StartPageDVD)
                    {
                        GAnalyticsHelper.Instance.TrackEvent("Level 2", "Burn DVD-Video", "Burn Video Disc", "Home screen");
                        GAnalyticsHelper.Instance.TrackEvent("Level 1", "Burn Video Disc", "General", "Home screen");
                        AMCMethods.CommandHandler(AMCCommandId.CreateNewProject, (IntPtr)(int)ProjectType.Type_DVDVideo, (IntPtr)0);
                    }
                    else if (DVDMode == Strings.StartPageminiDVD)
                    {
                        AMCMethods.CommandHandler(AMCCommandId.CreateNewProject, (IntPtr)(int)ProjectType.Type_MiniDVD, (IntPtr)0);
                    }
                    else
                    {
                        // Any other entry is an editable-DVD one that begins with the drive's
                        // DriveLetter. Its first character's code is passed on, so an entry
                        // starting with E sends 69.
                        AMCMethods.CommandHandler(AMCCommandId.CreateEditableDVDProject, (IntPtr)DVDMode[0], IntPtr.Zero);
                    }
                }
                else
                {
                    // Only Blu-ray logs analytics here. Every other format in this branch, such as
                    // VCD, just creates the project with a zero second argument.
                    if (SelectedProjectType == ProjectType.Type_BDMV)
                    {
                        GAnalyticsHelper.Instance.TrackEvent("Level 2", "Burn Blu-ray", "Burn Video Disc", "Home screen");
                        GAnalyticsHelper.Instance.TrackEvent("Level 1", "Burn Video Disc", "General", "Home screen");
                    }
                    AMCMethods.CommandHandler(AMCCommandId.CreateNewProject, (IntPtr)(int)SelectedProjectType, IntPtr.Zero);
                }
            }
            else if (_type == DiscFormatDlgType.SwitchDiscFormat)
            {
                // Switching an open project goes through the background worker and progress dialog
                // instead of a direct command.
                ShowProgressDialog();
            }
        }

        #endregion Private Methods

        #endregion Construct and CallBack

        #region Switch Disc Format Dialog - Progress Dialg wrapper variables

        //member variables
        private DiscFormatDlgType _type;
        /// <summary>
        /// Written on the worker thread by SwitchDiscFormat_DoWork and read on the UI thread in the
        /// completion callback.
        /// </summary>
        private bool _switchDiscFormatSucceed;
        private ProgressDlg _progressDialog;
        private ProgressEventViewModel<int> _progressViewModel;
        /// <summary>
        /// The worker is started before the progress dialog is shown. ShowDialog then blocks this
        /// call until the completion handler closes that dialog.
        /// </summary>
        private void ShowProgressDialog()
        {
            var switchDiscFormatWorker = new BackgroundWorker();
            switchDiscFormatWorker.DoWork += SwitchDiscFormat_DoWork;
            switchDiscFormatWorker.RunWorkerCompleted += SwitchDiscFormat_RunWorkerCompleted;
            switchDiscFormatWorker.RunWorkerAsync();
            if (_progressDialog == null)
            {
                // Cancel is off and progress is indeterminate because nothing here updates
                // progress or handles cancellation.
                _progressViewModel = new ProgressEventViewModel<int>(0, 100)
                {
                    IsCancelEnabled = false,
                    IsIndeterminate = true
                };

                _progressDialog = new ProgressDlg
                {
                    DataContext = _progressViewModel
                };
                _progressDialog.IsFinished = false;

                _progressDialog.SourceInitialized += _progressDialog_SourceInitialized;
                _progressDialog.ShowDialog();
            }
        }

        private void SwitchDiscFormat_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Closing the dialog and sending DiscFormatSwitched are queued on the dispatcher at
            // Background priority. The progress dialog's modal loop processes that queue, so the
            // close ends its ShowDialog call.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    CloseProgressDialog();
                    if (_switchDiscFormatSucceed)
                    {
                        AMCMethods.CommandHandler(AMCCommandId.DiscFormatSwitched, IntPtr.Zero, IntPtr.Zero);
                    }
                }));

            // The handlers are detached so the finished worker no longer refers to this dialog.
            var worker = sender as BackgroundWorker;
            if (null != worker)
            {
                worker.DoWork -= SwitchDiscFormat_DoWork;
                worker.RunWorkerCompleted -= SwitchDiscFormat_RunWorkerCompleted;
            }
        }
        private void SwitchDiscFormat_DoWork(object sender, DoWorkEventArgs e)
        {
            ProjectType projectType = ProjectType.Type_Undefined;
            // SelectedProjectType is a dependency property owned by the UI thread, so it is read
            // through the dispatcher. If that action does not run, projectType stays
            // Type_Undefined and reaches the last branch.
            Application.Current.Dispatcher.TryInvoke(DispatcherPriority.Background, new Action(() =>
            {
                projectType = SelectedProjectType;
            }));

            // Each branch stores the command's boolean result, which decides whether
            // DiscFormatSwitched is sent. A DVD mode matching neither string leaves it false.
            if (projectType == ProjectType.Type_AVCHD)
            {
                _switchDiscFormatSucceed = AMCMethods.CommandHandler(AMCCommandId.SwitchDiscFormat, (IntPtr)(int)projectType, (IntPtr)(int)AVCHDMode);
            }
            else if (projectType == ProjectType.Type_DVDVideo)
            {
                if (DVDMode == Strings.StartPageDVD)
                {
                    _switchDiscFormatSucceed = AMCMethods.CommandHandler(AMCCommandId.SwitchDiscFormat, (IntPtr)(int)ProjectType.Type_DVDVideo, (IntPtr)0);
                }
                else if (DVDMode == Strings.StartPageminiDVD)
                {
                    _switchDiscFormatSucceed = AMCMethods.CommandHandler(AMCCommandId.SwitchDiscFormat, (IntPtr)(int)ProjectType.Type_MiniDVD, (IntPtr)0);
                }
            }
            else
            {
                _switchDiscFormatSucceed = AMCMethods.CommandHandler(AMCCommandId.SwitchDiscFormat, (IntPtr)(int)projectType, (IntPtr)0);
            }
        }

        /// <summary>
        /// When no dialog is open, nothing is closed. The fields are cleared either way, so the
        /// next ShowProgressDialog builds a new dialog and view model.
        /// </summary>
        private void CloseProgressDialog()
        {
            if (_progressDialog != null)
            {
                _progressDialog.SourceInitialized -= _progressDialog_SourceInitialized;
                _progressDialog.IsFinished = true;
                _progressDialog.Close();
            }

            _progressDialog = null;
            _progressViewModel = null;
        }

        private void _progressDialog_SourceInitialized(object sender, EventArgs e)
        {
        }
        #endregion Switch Disc Format Dialog - Progress Dialg wrapper variables
    }
}
