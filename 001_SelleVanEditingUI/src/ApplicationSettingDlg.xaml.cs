/*
 * Shows the application settings dialog and moves values between its controls and the shared
 * configuration sections. When the window loads, Load fills the controls from configuration, then
 * the license-dependent panels and the hardware decode choices are set up. Edits stay in the
 * controls and in the m-prefixed fields until OK runs DurationSettings.Save and then Save, which
 * writes them back, stores the decode option in the registry, sends the database update command,
 * and rebuilds the timeline when the decode choice changed. Reset only refills the controls with
 * defaults. The Optimize button queries the AI optimize state and then offers a download, runs an
 * external build process behind a progress dialog, or reports the result.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Threading;
using System.Runtime.InteropServices;
using System.Reflection;
using Ellemex.License;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.EditingUI.UICommon;
using SelleVan.NVResources;
using SelleVan.Assets.Interface;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// ApplicationSettingDlg.xaml 
    /// </summary>
    public partial class ApplicationSettingDlg
    {
       #region Private Fields


	    /// <summary>
	    /// States compared against the int returned by AMCMethods.GetOptimized and
	    /// CheckAISRNeedUpdated and against the build process exit code; every comparison casts the
	    /// member to int, so these values must match what those calls return.
	    /// </summary>
	    private enum OPTIMIZE_STATE
	    {
		    CANNOT_OPTIMIZED = 0x07,
		    ALREADY_OPTMIZED = 0x08,
		    NEED_REBUILD = 0x09,
		    NEED_INSTALL = 0x0A,
		    NEED_UPDATE = 0x0B,
		    DRIVER_UPDATE = 0x0C
	    }

        /// <summary>
        /// Set to -1 while the rebuild process runs in OptimizeButton_Click. Afterwards it holds
        /// the process exit code, 1 if reading that code threw, or 0 when the progress dialog
        /// reported finished first.
        /// </summary>
        private int _optimizeFinished;
        /// <summary>
        /// Pending hardware decode switch. Load reads it from configuration, the checkbox handlers
        /// and UpdateHardwareView change it, and only Save writes it back.
        /// </summary>
        private bool mIsEnableHardware;
        /// <summary>
        /// Pending decode hardware index: 0, 1 and 2 pick the three combo items, and -1 marks no
        /// usable choice. Load forces anything outside 0..2 to 0.
        /// </summary>
        private int mHardwareSelectedIndex;		
        /// <summary>
        /// Pending combo index for unsupported audio on import; Save copies it to configuration.
        /// </summary>
        private int mImportUnsupportedAudioOption;
		
		#endregion

        /// <summary>
        /// Read only inside UpdateHardwareView, so a change shows the next time that method runs.
        /// When false, both the decode checkbox and the hardware combo are disabled, whatever the
        /// license and hardware allow.
        /// </summary>
        public bool CanShowHWASettings = true;

        #region DP
        /// <summary>
        /// Defaults to false. The dark mode checkbox is filled from the editing configuration in
        /// the Loaded handler, not from this property.
        /// </summary>
        public static readonly DependencyProperty IsDarkModeProperty =
             DependencyProperty.Register
          (
              "IsDarkMode",
              typeof(bool),
              typeof(ApplicationSettingDlg),
              new UIPropertyMetadata(false, OnIsDarkModeChanged)
          );

        public bool IsDarkMode
        {
            get
            {
                return (bool)GetValue(IsDarkModeProperty);
            }
            set
            {
                SetValue(IsDarkModeProperty, value);
            }
        }

        private static void OnIsDarkModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion
		
		#region Public Properties

        /// <summary>
        /// Sets the activate button and the advanced decoding panel from the hardware decoding
        /// license limitation. Trace: a value of 0 enables the button, and the panel shows only if
        /// the second limitation query is positive. A value of 1 disables the button, switches its
        /// caption to the activated string, and always shows the panel.
        /// </summary>
        private void UpdateActivatedView()
        {
            if (CheckEllemexIAMAllowedLicenseLimitation)
            {
                bool showActivateBtn = LicenseHelper.GetLimitationValue(LicenseLimitationId.IDLM_SelleVan_Hardware_Decoding, false, false) <= 0;
                IsActivatedButtonEnable = showActivateBtn;

                bool hwaFeatureStatus = false;
                if (showActivateBtn)
                {
                    hwaFeatureStatus = LicenseHelper.GetLimitation(LicenseLimitationId.IDLM_SelleVan_Hardware_Decoding, 6) > 0;
                }

                bool decodingVisibility = (hwaFeatureStatus || !showActivateBtn);
                AdvancedDecodingPanel.Visibility = (decodingVisibility) ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                // If something wrong with license limitation
                AdvancedDecodingPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// True only when the limitation query returns exactly 1. Any other result makes both
        /// UpdateActivatedView and UpdateHardwareView keep their license-dependent panels
        /// collapsed.
        /// </summary>
        public bool CheckEllemexIAMAllowedLicenseLimitation
        {
            get
            {
                return LicenseHelper.GetLimitation(LicenseLimitationId.IDLM_Ellemex_IAM_EXT_IsAllowed, false, false) == 1;
            }
        }

		/// <summary> Is the list of recent project visible </summary>
        public bool IsRecentProjectsVisible
        {
            // These properties read and write the controls directly, so they hold edited but
            // unsaved values; Load, Save and Reset reach the general settings only through them.
            get { return ShowListProjectCheckBox.IsChecked.Value; }
            set { ShowListProjectCheckBox.IsChecked = value; }
        }
	
		/// <summary> Is a AI SR hardware effect is enabled </summary>
        public bool IsAISRHardwareEnabled
        {
            get { return EnableHardwareAISRCheckBox.IsChecked.Value; }
            set { EnableHardwareAISRCheckBox.IsChecked = value; }
        }

		/// <summary> Project type when drag&drop files to timeline </summary>
        public int DropZoneProjectType
        {
            // Save casts this combo index straight to the DropZoneProjectType enum and Load casts
            // back, so the item order follows that enum's values.
            get { return DropZoneProjectTypeComBox.SelectedIndex; }
            set { DropZoneProjectTypeComBox.SelectedIndex = value; }
        }

		/// <summary> Is auto load last project on start up event </summary>
        public bool IsAutoLoadEnable
        {
            get { return AutoLoadProjectCheckBox.IsChecked.Value; }
            set { AutoLoadProjectCheckBox.IsChecked = value; }
        }

		/// <summary> Temporary file path </summary>
        public string TemporaryFilePath
        {
            get { return TemporaryFilePathTextBox.Text; }
            set { TemporaryFilePathTextBox.Text = value; }
        }

		/// <summary> Is "delete temporary files" button enabled </summary>
        public bool IsDeleteTemporaryFileEnable
        {
            get { return TempFolderDeleteButton.IsEnabled; }
            set { TempFolderDeleteButton.IsEnabled = value; }
        }

        /// <summary> Is "Active" button enabled </summary>
        public bool IsActivatedButtonEnable
        {
            get { return ActivatedButton.IsEnabled; }
            set
            {
                // Enabled means the feature is not yet active. The caption switches between the
                // activate and activated strings, so a disabled button reads as already activated.
                ActivatedButton.IsEnabled = value;
                ActivatedButton.Content = value ? Strings.GetString("idsButtonActivate") : Strings.GetString("idsButtonActivated");
            }
        }
		
		/// <summary> Import video directory </summary>
        public string ImportVideoDirectory
        {
            get { return ImportVideoDirectoryTextBox.Text; }
            set { ImportVideoDirectoryTextBox.Text = value; }
        }
		
		/// <summary> Format of freezing picture </summary>
        public int SavePictureFormat
        {
            // The combo index is one less than the stored SavedPictureFormat value; Load subtracts
            // 1 and Save adds 1.
            get { return SavePictureFormatComboBox.SelectedIndex; }
            set { SavePictureFormatComboBox.SelectedIndex = value; }
        }

		/// <summary> Freezing picture directory </summary>
        public string SavePictureDirectory
        {
            get { return SavePictureDirectoryTextBox.Text; }
            set { SavePictureDirectoryTextBox.Text = value; }
        }
		
		/// <summary> Auto save enable </summary>
        public bool IsAutoSaveEnable
        {
            get { return AutoSaveCheckBox.IsChecked.Value; }
            set { AutoSaveCheckBox.IsChecked = value; }
        }
		
		/// <summary> Auto save interval in mins </summary>
        public int AutoSaveInterval
        {
            get { return AutoSaveDurationEditor.Value; }
            set { AutoSaveDurationEditor.Value = value; }
        }

		/// <summary> Auto save directory </summary>
        public string AutoSaveDirectory
        {
            get { return AutoSaveDirectoryTextBox.Text; }
            set { AutoSaveDirectoryTextBox.Text = value; }
        }

		#endregion

		#region Public Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public ApplicationSettingDlg()
        {
            InitializeComponent();

            // Make sure that window is centered by setting the owner.
            Owner = AppSolution.MainWindow;

            // The order inside this handler matters: UpdateHardwareView reads mIsEnableHardware
            // and mHardwareSelectedIndex, which Load fills first.
            this.Loaded += (s, e) =>
            {
                // We can reconstruct our user controls here
                if(EditingTab != null)
                    EditingTab.Content = DurationSettings.Instance.View;

                // The shared duration view is attached before its values are loaded, and Unloaded
                // detaches it again.
                DurationSettings.Instance.Load();                

                // Load the configuration in the time of loaded.
                Load();

                // Assigning the stored value means the dark mode handlers see no difference and
                // publish no skin change.
                darkModeButton.IsChecked = EditingSolution.Configuration.Editing.IsDarkMode;

                // Update temporary file delete button state
                IsDeleteTemporaryFileEnable = (Directory.Exists(TemporaryFilePath) && (Directory.GetFiles(TemporaryFilePath).Length > 0 || Directory.GetDirectories(TemporaryFilePath).Length > 0));

                // The license views run after Load. UpdateHardwareView can also rewrite the
                // pending decode fields when the stored hardware is not supported.
                UpdateActivatedView();
                UpdateHardwareView();

                // This only disables the button; when optimization is available, the button keeps
                // its designer state.
                if (AMCMethods.CheckAIOptimizeAvaiable() == false)
                    OptimizeButton.IsEnabled = false;

            };

            // Unloaded event will be implicitly invoked in closing events.
            this.Unloaded += (s, e) =>
            {
                // A WPF element can have only one logical parent, so the singleton duration view
                // is removed here, which lets a later dialog host it again.
                if(EditingTab != null)
                    EditingTab.Content = null;
            };
        }

		#region Config File Methods
		
		
		/// <summary>
        /// Load configuration settings
        /// </summary>
        public void Load()
        {
            //General setting
            ProjectsSection projectsConfig = EditingSolution.Configuration.Projects;
            // Copies each configuration section into the controls and pending fields. Nothing here
            // is written back except the tooltip counter below.
            IsRecentProjectsVisible = projectsConfig.IsRecentProjectsVisible;
            IsAutoSaveEnable = projectsConfig.IsAutoSaveEnable;
            AutoSaveInterval = projectsConfig.AutoSaveInterval;
            IsAutoLoadEnable = projectsConfig.IsAutoLoadEnable;
            AutoSaveDirectory = projectsConfig.AutoSaveDirectory;
            IsAISRHardwareEnabled = projectsConfig.IsAISRHardwareEnabled;

            //DropZone setting
            DropZoneSection dropZoneConfig = EditingSolution.Configuration.DropZone;
            DropZoneProjectType = (int)dropZoneConfig.DropZoneProjectType;

            //Editing setting
            EditingSection editingSection = EditingSolution.Configuration.Editing;
            SavePictureDirectory = editingSection.SavePictureDirectory;
            TemporaryFilePath = editingSection.TemporaryFilePath;
            ImportVideoDirectory = editingSection.ImportPath;
            // The stored format minus one gives the combo index: a stored 5 selects index 4, which
            // is also what Reset picks.
            SavePictureFormat = (int)editingSection.SavePictureFormat - 1;

            //Decode setting
            mIsEnableHardware = editingSection.IsEnableHardware4Decode;
            mHardwareSelectedIndex = editingSection.SelectedDecodeHardwareIndex;
            // Out-of-range stored indices fall back to 0. UpdateHardwareView checks later whether
            // that item is supported.
            if (mHardwareSelectedIndex < 0 || mHardwareSelectedIndex > 2)
            {
                mHardwareSelectedIndex = 0;
            }

            //Import setting
            mImportUnsupportedAudioOption = editingSection.ImportUnsupportedAudioOption;
            cmbImportUnsupportedAudioOption.SelectedIndex = mImportUnsupportedAudioOption;

            // HWA balloontip
            if (EditingSolution.Configuration.Editing.HWAToolTipCount < 10)
            {
                // Each opening of the dialog raises the counter until it reaches 10 and saves the
                // whole application configuration at once, independent of OK. Save sets the
                // counter back to 4 when hardware decoding is enabled.
                ++EditingSolution.Configuration.Editing.HWAToolTipCount;
                AppSolution.Configuration.Save();
            }
        }
		
		
		/// <summary>
        /// Save changes to configuration file.
        /// </summary>
        /// 
		public void Save()
        {
            //New added for HA/HWD - Start
            //Generate the correct global setting
            bool bNeedRebuildMainSwitch = false;
            bool bEnableDisableHWD = false;

            // These comparisons must run before the configuration is overwritten below, because
            // afterwards the pending and stored values are equal. Trace: with the switch unchanged
            // and true, stored index 0 and pending index 2, a rebuild runs but no analytics event.
            // Toggling the switch sets both flags whatever the index.
            if (mIsEnableHardware != EditingSolution.Configuration.Editing.IsEnableHardware4Decode) //'Enable' checkbox changed
            {
                bNeedRebuildMainSwitch = true;
                bEnableDisableHWD = true;
            }
            else if (mIsEnableHardware) //'Enable' switch remains as it is.
            {
                if (mHardwareSelectedIndex != EditingSolution.Configuration.Editing.SelectedDecodeHardwareIndex) //hardware changed.
                {
                    bNeedRebuildMainSwitch = true;
                }
            }
            //New added for HA/HWD - End

            //General setting
            ProjectsSection projectsConfig = EditingSolution.Configuration.Projects;
            // The configuration objects are updated in memory here; this method does not call
            // AppSolution.Configuration.Save itself.
            projectsConfig.IsRecentProjectsVisible = IsRecentProjectsVisible;
            projectsConfig.IsAutoSaveEnable = IsAutoSaveEnable;
            projectsConfig.AutoSaveInterval = AutoSaveInterval;
            projectsConfig.IsAutoLoadEnable = IsAutoLoadEnable;
            projectsConfig.AutoSaveDirectory = AutoSaveDirectory;
            projectsConfig.IsAISRHardwareEnabled = IsAISRHardwareEnabled;

            //DropZone setting
            DropZoneSection dropZoneConfig = EditingSolution.Configuration.DropZone;
            // Reverse of Load: the combo index is cast straight to the enum.
            dropZoneConfig.DropZoneProjectType = (DropZoneProjectType)DropZoneProjectType;

            //Editing setting
            EditingSection editingSection = EditingSolution.Configuration.Editing;
            editingSection.SavePictureDirectory = SavePictureDirectory;
            editingSection.TemporaryFilePath = TemporaryFilePath;
            editingSection.ImportPath = ImportVideoDirectory;
            // Adds back the 1 that Load subtracted, so index 4 is stored as 5.
            editingSection.SavePictureFormat = (SavedPictureFormat)SavePictureFormat + 1;
           

            //Decode setting
            editingSection.IsEnableHardware4Decode = mIsEnableHardware;
            editingSection.SelectedDecodeHardwareIndex = mHardwareSelectedIndex;

            //Import setting
            editingSection.ImportUnsupportedAudioOption = mImportUnsupportedAudioOption;

            // The registry receives the pending values even when they did not change.
            RegistryHelper.SetHWAOption(mIsEnableHardware, mHardwareSelectedIndex);
            if (mIsEnableHardware)
            {
                // Enabling decoding clears the first-use flag and sets the tooltip counter to 4,
                // below the limit of 10 that Load counts toward.
                editingSection.IsFirstUseHWA = false;
                editingSection.HWAToolTipCount = 4;
            }

            // Save to AMC.db
            AMCMethods.CommandHandler(AMCCommandId.IDAMCCMD_EDIT_UPDATE_DB, IntPtr.Zero, IntPtr.Zero);

            //New added for HA/HWD - Start
            //Record GA data for 'Enable checkbox'.
            if (bEnableDisableHWD)
            {
                // Only a change of the enable switch is tracked; switching the hardware alone
                // sends no event.
                if (mIsEnableHardware)
                {
                    GAnalyticsHelper.Instance.TrackEvent("Level 2", "Enable hardware decoding", "Editing", "Editing screen");
                }
                else
                {
                    GAnalyticsHelper.Instance.TrackEvent("Level 2", "Disable hardware decoding", "Editing", "Editing screen");
                }
            }
            //New added for HA/HWD - End

            // If HWA state is changed, trigger an rebuild.
            if (bNeedRebuildMainSwitch)
            {
                // The preview model may not exist yet, so it is updated only when present; the
                // timeline rebuild runs either way.
                if (EditingViewSolution.EditViewModel != null && EditingViewSolution.EditViewModel.PreviewViewModel != null)
                {
                    EditingViewSolution.EditViewModel.PreviewViewModel.UpdateHWAState();
                }

                EditingViewSolution.OnTimelineChangedWithRebuild();
            }
        }
		
		/// <summary>
        /// Reset setting to default.
        /// </summary>
        public void Reset()
        {
            // Refills only the controls and the audio option. The pending hardware decode fields
            // are untouched, and nothing is stored until OK runs Save.
            IsAISRHardwareEnabled = true;
            IsRecentProjectsVisible = true;
            IsAutoSaveEnable = true;
            AutoSaveInterval = 10;
            IsAutoLoadEnable = false;
            // Personal folder plus a fixed subpath; the folder is not created here.
            AutoSaveDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\EllemexVideo\AutoSave";
            DropZoneProjectType = 0;

            SavePictureDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            // If TEMP is unset, GetEnvironmentVariable returns null and the path becomes just
            // "\EllemexVideo".
            TemporaryFilePath = Environment.GetEnvironmentVariable("TEMP") + @"\EllemexVideo";
            ImportVideoDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\EllemexVideo\ImportedVideo";
            // Index 4 is stored as format value 5 by Save.
            SavePictureFormat = 4;

            //Import setting
            mImportUnsupportedAudioOption = 0;
            // The pending field and the combo are set together so they stay in step.
            cmbImportUnsupportedAudioOption.SelectedIndex = mImportUnsupportedAudioOption;
        }
		#endregion

        #endregion

        #region Event Handlers

        /// <summary>
        /// Apply and save configuration settings
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Save duration settings
            DurationSettings.Instance.Save();
            // Save settings
            Save();
            // Close dialog
            Close();
        }

        /// <summary>
        /// Reset all settings
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Reset duration dialog
            DurationSettings.Instance.Reset();
            // Duration settings are reset first by their own singleton, then this dialog's fields.
            Reset();
        }

        /// <summary>
        /// Select temporary file save directory handler
        /// </summary>
        private void TempFolderSelectButton_Click(object sender, RoutedEventArgs e)
        {
            // DoFolderSelect returns the old path on cancel, so the text box keeps its value.
            TemporaryFilePath = DoFolderSelect(Strings.idsMenuApplicationSettingsSelectTempFileFolder, TemporaryFilePath);
        }

        /// <summary>
        /// Select import video file directory handler
        /// </summary>
        private void ImportVideoDirSelectButton_Click(object sender, RoutedEventArgs e)
        {
            ImportVideoDirectory = DoFolderSelect(Strings.idsMenuApplicationSettingsSelectImportFileFolder, ImportVideoDirectory);
        }

        /// <summary>
        /// Select save picutre directory item handler
        /// </summary>
        private void PictureDirSelectButton_Click(object sender, RoutedEventArgs e)
        {
            SavePictureDirectory = DoFolderSelect(Strings.idsMenuApplicationSettingsSelectPictureFolder, SavePictureDirectory);
        }

        /// <summary>
        /// Select auto save project file directory handler 
        /// </summary>
        private void AutoSaveDirSelectButton_Click(object sender, RoutedEventArgs e)
        {
            AutoSaveDirectory = DoFolderSelect(Strings.idsMenuApplicationSettingsAutoSaveProjectFolder, AutoSaveDirectory);
        }

        /// <summary>
        /// Opens the WinForms folder browser at folderPath. It returns the chosen folder on OK;
        /// otherwise it returns folderPath unchanged, including a null or empty one.
        /// </summary>
        private string DoFolderSelect(string title, string folderPath)
        {
            var selectFolderDlg = new System.Windows.Forms.FolderBrowserDialog();
            selectFolderDlg.Description = title;
            selectFolderDlg.ShowNewFolderButton = true;
            selectFolderDlg.SelectedPath = folderPath;

            // NOTE: Calling ShowDialog() synchronously will working on UI thead.
            if (selectFolderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // User accepted, so retrieve the selected path.
                folderPath = selectFolderDlg.SelectedPath;
            }

            return folderPath;
        }


        /// <summary>
        /// Delete temporary directory and contents
        /// </summary>
        private void TempFolderDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Recursive delete of the whole folder, not just its contents. Any exception, such
                // as from a locked file or a missing folder, is only logged.
                Directory.Delete(TemporaryFilePath, true);
            }
            catch (Exception ex)
            {
                NVTrace.ErrorOutput(ex.Message);
            }
            // Disabled even after a failed delete; only the Loaded handler computes this state
            // from the folder contents.
            IsDeleteTemporaryFileEnable = false;
        }

        /// <summary>
        /// Active Hardware Decoding with lincense
        /// </summary>
        void ActivatedButton_Click(object sender, RoutedEventArgs e)
        {
            // Shows the license message only while the feature is not yet active. The value is
            // then read again, and both the button and the hardware panel follow the new result.
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.IDLM_SelleVan_Hardware_Decoding) <= 0)
            {
                IntPtr parentWindow = new WindowInteropHelper(this).Handle;
                LicenseHelper.ShowLimitationMessage(LicenseLimitationId.IDLM_SelleVan_Hardware_Decoding, parentWindow);
            }

            IsActivatedButtonEnable = LicenseHelper.GetLimitationValue(LicenseLimitationId.IDLM_SelleVan_Hardware_Decoding, false) <= 0;
            
            UpdateHardwareView();
        }

        #endregion

        #region HWA
        /// <summary>
        /// Update HWA view
        /// </summary>
        private void UpdateHardwareView()
        {
            // Starts at true, so when the allowed-license check fails the HWA panel stays
            // collapsed and the balloon hidden. Otherwise the panel shows only for a positive
            // limitation value.
            bool showHWASettings = true;
            if (CheckEllemexIAMAllowedLicenseLimitation)
            {
                showHWASettings = LicenseHelper.GetLimitationValue(LicenseLimitationId.IDLM_SelleVan_Hardware_Decoding, false, false) <= 0;
            }

            panelHWA.Visibility = showHWASettings ? Visibility.Collapsed : Visibility.Visible;
            //HWA balloontip
            HWABallonTip.IsBalloonVisible = !(showHWASettings);

            HWDecodeCheckBox.IsChecked = mIsEnableHardware;
            HWDecodeComBox.IsEnabled = mIsEnableHardware;

            // Bit flags of the supported decoders; each of the three combo items is shown only
            // when its flag is set.
            long supportedHardware = AMCMethods.GetPartHWDecodingOption();

            // update combo box
            cmbItemNVIDIA.Visibility = ((supportedHardware & (long)AMCHwDecoding.HW_4_DECODE_NVIDIA) != 0) ? Visibility.Visible : Visibility.Collapsed;
            cmbItemAMD.Visibility = ((supportedHardware & (long)AMCHwDecoding.HW_4_DECODE_AMD) != 0) ? Visibility.Visible : Visibility.Collapsed;
            cmbItemIntel.Visibility = ((supportedHardware & (long)AMCHwDecoding.HW_4_DECODE_INTEL) != 0) ? Visibility.Visible : Visibility.Collapsed;

            // Trace: a stored index of 1 whose flag is missing, with the first and third flags
            // set, becomes -1. That clears the enable switch and preselects item 0 in the combo.
            if ((mHardwareSelectedIndex == 0 && (supportedHardware & (long)AMCHwDecoding.HW_4_DECODE_NVIDIA) == 0) ||
                (mHardwareSelectedIndex == 1 && (supportedHardware & (long)AMCHwDecoding.HW_4_DECODE_AMD) == 0) ||
                (mHardwareSelectedIndex == 2 && (supportedHardware & (long)AMCHwDecoding.HW_4_DECODE_INTEL) == 0))
            {
                mHardwareSelectedIndex = -1;
            }

            // Here -1 clears the combo selection before the fallback below picks the first visible
            // item.
            HWDecodeComBox.SelectedIndex = mHardwareSelectedIndex;

            if (mHardwareSelectedIndex == -1)
            {
                mIsEnableHardware = false;
                HWDecodeCheckBox.IsChecked = mIsEnableHardware;
                HWDecodeComBox.IsEnabled = mIsEnableHardware;
                if ((supportedHardware & (long)AMCHwDecoding.HW_4_DECODE_NVIDIA) != 0)
                {
                    HWDecodeComBox.SelectedIndex = 0;
                }
                else if ((supportedHardware & (long)AMCHwDecoding.HW_4_DECODE_AMD) != 0)
                {
                    HWDecodeComBox.SelectedIndex = 1;
                }
                else if ((supportedHardware & (long)AMCHwDecoding.HW_4_DECODE_INTEL) != 0)
                {
                    HWDecodeComBox.SelectedIndex = 2;
                }
            }

            // With no flags set, the checkbox is disabled so decoding cannot be turned on.
            if (supportedHardware == 0) // cannot support any harware
                HWDecodeCheckBox.IsEnabled = false;

            // This check runs last, so it overrides the enablement set above.
            if (!CanShowHWASettings)
            {
                HWDecodeCheckBox.IsEnabled = false;
                HWDecodeComBox.IsEnabled = false;
            }
        }

        private void HWDecodeComBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the pick into the pending field; in WPF the index is -1 when the selection is
            // cleared.
            mHardwareSelectedIndex = HWDecodeComBox.SelectedIndex;
        }

        private void HWDecodeCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            mIsEnableHardware = true;
            HWDecodeComBox.IsEnabled = mIsEnableHardware;
            // After the index was set to -1, re-enabling picks the first visible item in the same
            // order as UpdateHardwareView. If no item is visible, the index stays -1.
            if (mHardwareSelectedIndex == -1)
            {
                if(cmbItemNVIDIA.Visibility == Visibility.Visible)
                {
                    mHardwareSelectedIndex = 0;
                    HWDecodeComBox.SelectedIndex = 0;
                }
                else if (cmbItemAMD.Visibility == Visibility.Visible)
                {
                    mHardwareSelectedIndex = 1;
                    HWDecodeComBox.SelectedIndex = 1;
                }
                else if (cmbItemIntel.Visibility == Visibility.Visible)
                {
                    mHardwareSelectedIndex = 2;
                    HWDecodeComBox.SelectedIndex = 2;
                }
            }
            
        }

        private void HWDecodeCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // The hardware index is kept, so unchecking and rechecking restores the earlier
            // choice.
            mIsEnableHardware = false;
            HWDecodeComBox.IsEnabled = mIsEnableHardware;
        }
        #endregion  //HWA


        private void cmbImportUnsupportedAudioOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Pending value only; Save copies it to the editing configuration.
            mImportUnsupportedAudioOption = cmbImportUnsupportedAudioOption.SelectedIndex;
        }

        #region AI Optimize

        /// <summary>
        /// Handles the end of the rebuild process: it closes the progress dialog if that is still
        /// open and stores the exit code, which ends the wait loop in OptimizeButton_Click.
        /// </summary>
        private void AISR_Build_Exited(object sender, EventArgs e)
        {
            // update progress value to trigger close dialog
            if (SingletonObject<EditingMethods>.Instance.CheckProgressDialogFinished() == false)
                SingletonObject<EditingMethods>.Instance.CloseProgressDialog();

            try
            {
                // The exit code is compared later with OPTIMIZE_STATE values; if reading it
                // throws, 1 is stored, which counts as a failure.
                _optimizeFinished = (sender as Process).ExitCode;
            }
            catch
            {
                _optimizeFinished = 1;
            }

        }

        /// <summary>
        /// Returns the marshalled device name from AMCMethods, or the default text if the call or
        /// the conversion throws. The result replaces the card placeholder in every message below.
        /// </summary>
        private string getAIDeviceName()
        {
            string aiDeviceName = "Graphics Card";
            try
            {
                aiDeviceName = Marshal.PtrToStringBSTR(AMCMethods.GetAIGraphicsDevice());
            }
            catch
            {
            }
            return aiDeviceName;
        }
        /// <summary>
        /// Branches on the state from GetOptimized. Install or update offers a download, rebuild
        /// runs an external build, already-optimized shows a success message, and cannot-optimize
        /// or driver-update shows a failure with a feedback choice. Any other value shows nothing.
        /// </summary>
        void OptimizeButton_Click(object sender, RoutedEventArgs e)
        {
            int optimizedState = (int)OPTIMIZE_STATE.ALREADY_OPTMIZED;
            string aiDeviceName = "Graphics Card";

            optimizedState = AMCMethods.GetOptimized();
            aiDeviceName = getAIDeviceName();

            if (optimizedState == (int)OPTIMIZE_STATE.NEED_INSTALL || optimizedState == (int)OPTIMIZE_STATE.NEED_UPDATE)
            {
                // Without the license for that application, its message is shown and nothing is
                // downloaded.
                if(LicenseHelper.IsApplicationAllowed(EllemexApplicationId.IDApp_TensorSR) == false)
                {
                    IntPtr parentWindow = new WindowInteropHelper(this).Handle;
                    LicenseHelper.ShowApplicationMessage(EllemexApplicationId.IDApp_TensorSR, parentWindow);
                    return;
                }
                var sp = new StackPanel { Orientation = Orientation.Vertical, Children = { 
                    new TextBlock
                            {
                                Text = Strings.GetString("idsFurtherAIPerformanceDownloadOptimize").Replace("[NVIDIA_CARD]", aiDeviceName),
                                FontSize = 14,
                                TextWrapping = TextWrapping.Wrap
                            }
                        }
                };

                // The download starts only when the box returns Yes.
                var msgResult = MessageBox.Show(sp, null, Strings.GetString("EditingUI.DialogYes"), Strings.GetString("EditingUI.DialogNo"), System.Windows.MessageBoxImage.Information, 1);
                if (msgResult == MessageBoxResult.Yes)
                {
                    AMCMethods.DownloadAISR();
                }
            }
            else if (optimizedState == (int)OPTIMIZE_STATE.NEED_REBUILD)
            {
                Process aisrProcess = new Process();
                // Reset to -1 before Start, so the loop below waits for a fresh result.
                _optimizeFinished = -1;
                // The tool is expected in the same folder as the licensed application: Remove cuts
                // from the last backslash, so a path ending in dir\app.exe yields dir.
                string strname = EllemexSolution.Instance.GetEllemexApplicationPath(EllemexApplicationId.IDApp_TensorSR);
                string strpath = strname.Remove(strname.LastIndexOf('\\'));
                aisrProcess.StartInfo.FileName = strpath + "\\TensorRTSR64.exe";
                aisrProcess.StartInfo.Arguments = " -check build";
                // Without this the Exited event is not raised and the loop could end only through
                // the progress dialog.
                aisrProcess.EnableRaisingEvents = true;
                aisrProcess.StartInfo.UseShellExecute = false;
                aisrProcess.StartInfo.CreateNoWindow = true;
                aisrProcess.Exited += new System.EventHandler(AISR_Build_Exited);
                aisrProcess.Start();

                // The loop runs on the calling thread and polls every 300 ms until the Exited
                // handler sets a result or the progress dialog reports finished. In the second
                // case the result becomes 0 and a still-running process is killed.
                SingletonObject<EditingMethods>.Instance.ShowProgressDialog(true, true);
                while (_optimizeFinished == -1)
                {
                    if (SingletonObject<EditingMethods>.Instance.CheckProgressDialogFinished())
                    {
                        _optimizeFinished = 0;
                        if (aisrProcess != null && !aisrProcess.HasExited)
                        {
                            aisrProcess.Kill();
                        }
                    }
                    Thread.Sleep(300);
                }
                var sp = new StackPanel { Orientation = Orientation.Vertical };
                // Only an exit code equal to ALREADY_OPTMIZED counts as success; 0, 1 and any
                // other code fall to default.
                switch (_optimizeFinished)
                {
                    case (int)OPTIMIZE_STATE.ALREADY_OPTMIZED:
                        sp.Children.Add(new TextBlock
                        {
                            Text = Strings.GetString("idsYourAIGPUHasUpdated").Replace("[NVIDIA_CARD]", aiDeviceName),
                            FontSize = 14,
                            TextWrapping = TextWrapping.Wrap
                        });
                        MessageBox.Show(sp, null, MessageBoxButtons.OK, System.Windows.MessageBoxImage.Information);
                        break;
                    default:

                        // Before a failure is reported, a pending update is offered as in the
                        // first branch. Each break here leaves the switch, so no failure message
                        // follows either the license message or the prompt.
                        if (AMCMethods.CheckAISRNeedUpdated() == (int)OPTIMIZE_STATE.NEED_UPDATE)
                        {
                            if(LicenseHelper.IsApplicationAllowed(EllemexApplicationId.IDApp_TensorSR) == false)
                            {
                                IntPtr parentWindow = new WindowInteropHelper(this).Handle;
                                LicenseHelper.ShowApplicationMessage(EllemexApplicationId.IDApp_TensorSR, parentWindow);
                                break;
                            }
                            var newSp = new StackPanel { Orientation = Orientation.Vertical, Children = { 
                                new TextBlock
                                    {
                                        Text = Strings.GetString("idsFurtherAIPerformanceDownloadOptimize").Replace("[NVIDIA_CARD]", aiDeviceName),                                    
                                        FontSize = 14,
                                        TextWrapping = TextWrapping.Wrap
                                    }
                                }
                            };

                            var msgResult = MessageBox.Show(newSp, null, Strings.GetString("EditingUI.DialogYes"), Strings.GetString("EditingUI.DialogNo"), System.Windows.MessageBoxImage.Information, 1);
                            if (msgResult == MessageBoxResult.Yes)
                            {
                                AMCMethods.DownloadAISR();
                            }
                            break;
                        }
                        // Both placeholders are filled: the card token with the device name, and
                        // the application token with a fixed name.
                        string strShowMsg = Strings.GetString("idsAIOptimizeFailed").Replace("[NVIDIA_CARD]", aiDeviceName);
                        sp.Children.Add(new TextBlock
                        {
                            Text = strShowMsg.Replace("[APPLICATION_NAME]", "Ellemex Video"),
                            FontSize = 14,
                            TextWrapping = TextWrapping.Wrap
                        });
                        // A Yes result sends feedback; any other result just closes the box.
                        var msgResultCannotOptimize = MessageBox.Show(sp, null, Strings.GetString("idsSendFeedback"), Strings.GetString("EditingUI.OK"), System.Windows.MessageBoxImage.Error, 1);
                        if (msgResultCannotOptimize == MessageBoxResult.Yes)
                        {
                            AMCMethods.SendFeedback();
                        }
                        break;
                }
            }
            else if (optimizedState == (int)OPTIMIZE_STATE.ALREADY_OPTMIZED)
            {
                // Same success message as a build that returns ALREADY_OPTMIZED.
                var sp = new StackPanel { Orientation = Orientation.Vertical, Children = { 
                            new TextBlock
                            {
                                Text = Strings.GetString("idsYourAIGPUHasUpdated").Replace("[NVIDIA_CARD]", aiDeviceName),
                                FontSize = 14,
                                TextWrapping = TextWrapping.Wrap
                            }
                        }
                };
                MessageBox.Show(sp, null, MessageBoxButtons.OK, System.Windows.MessageBoxImage.Information);
            }
            else if (optimizedState == (int)OPTIMIZE_STATE.CANNOT_OPTIMIZED || optimizedState == (int)OPTIMIZE_STATE.DRIVER_UPDATE)
            {
                // Same failure message and feedback choice as the default case after a build.
                var sp = new StackPanel { Orientation = Orientation.Vertical };
                string strShowMsg = Strings.GetString("idsAIOptimizeFailed").Replace("[NVIDIA_CARD]", aiDeviceName);
                sp.Children.Add(new TextBlock
                {
                    Text = strShowMsg.Replace("[APPLICATION_NAME]", "Ellemex Video"),
                    FontSize = 14,
                    TextWrapping = TextWrapping.Wrap
                });
                var msgResult = MessageBox.Show(sp, null, Strings.GetString("idsSendFeedback"), Strings.GetString("EditingUI.OK"), System.Windows.MessageBoxImage.Error, 1);
                if (msgResult == MessageBoxResult.Yes)
                {
                    AMCMethods.SendFeedback();
                }
            }
        }

        #endregion

        private void darkModeButton_Checked(object sender, RoutedEventArgs e)
        {
            // Publishes only when the stored setting differs, so restoring the stored value on
            // load starts no skin change. The tracking event is sent before the event is
            // published.
            if (!EditingSolution.Configuration.Editing.IsDarkMode)
            {
                // Dark mode setting track
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Start with Dark Mode On", "General", "Home screen");
                EditingSolution.GetEvent<StartChangeSkinEvent>().Publish(new StartChangeSkinEventArgs(true));
            }
        }

        private void darkModeButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // Mirror of the checked handler: it acts only when the stored setting is still dark,
            // so an unchanged value publishes nothing.
            if (EditingSolution.Configuration.Editing.IsDarkMode)
            {
                // Dark mode setting track
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Start with Dark Mode Off", "General", "Home screen");
                EditingSolution.GetEvent<StartChangeSkinEvent>().Publish(new StartChangeSkinEventArgs(false));
            }
        }
    }
}
