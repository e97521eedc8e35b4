using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.JobProcessing;
using Ellemex.Recode.Helper.Logs;
using Ellemex.Recode.Helper.SubOptions;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.ViewModels
{
    public sealed class MasterVM : ViewModelBase, IDisposable
    {
        #region DependencyProperties

        public static readonly DependencyProperty EnableMainViewProperty = DependencyProperty.Register(
            "EnableMainView",
            typeof(bool),
            typeof(MasterVM),
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty ShowWaitIndicatorProperty = DependencyProperty.Register(
            "ShowWaitIndicator",
            typeof(bool),
            typeof(MasterVM),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty ViewModeProperty = DependencyProperty.Register(
            "ViewMode",
            typeof(string),
            typeof(MasterVM),
            new UIPropertyMetadata(null, ViewMode_Changed));

        public static readonly DependencyProperty CurrentViewModelProperty = DependencyProperty.Register(
            "CurrentViewModel",
            typeof(MainVMBase),
            typeof(MasterVM),
            new UIPropertyMetadata(
                null,
                (d, e) => ((MasterVM)d).CurrentViewModel_Changed(e.OldValue as MainVMBase, e.NewValue as MainVMBase)));

        public static readonly DependencyProperty CurrentJobViewModelProperty = DependencyProperty.Register(
            "CurrentJobViewModel",
            typeof(JobVMBase),
            typeof(MasterVM),
            new UIPropertyMetadata(
                null,
                CurrentJobViewModel_Changed));
        
        /// <summary>
        /// Turns the main views on and off.
        /// </summary>
        public bool EnableMainView
        {
            get
            {
                return (bool)GetValue(EnableMainViewProperty);
            }
            set
            {
                SetValue(EnableMainViewProperty, value);
            }
        }

        /// <summary>
        /// Turns the wait indicator on and off.
        /// </summary>
        public bool ShowWaitIndicator
        {
            get
            {
                return (bool)GetValue(ShowWaitIndicatorProperty);
            }
            set
            {
                SetValue(ShowWaitIndicatorProperty, value);
            }
        }

        /// <summary>
        /// The key name of the current view model. Empty when no main view is displayed.
        /// </summary>
        public string ViewMode
        {
            get
            {
                return (string)GetValue(ViewModeProperty);
            }
            private set
            {
                SetValue(ViewModeProperty, value);
            }
        }

        /// <summary>
        /// The view model instance which is displayed as the main view.
        /// </summary>
        public MainVMBase CurrentViewModel
        {
            get
            {
                return (MainVMBase)GetValue(CurrentViewModelProperty);
            }

            set
            {
                SetValue(CurrentViewModelProperty, value);
            }
        }

        /// <summary>
        /// Holds the previous view model while the master playback view model is pending.
        /// </summary>
        public JobListVMBase PreviousJobListVMToCancel { get; private set; }//not a dependency property

        /// <summary>
        /// The current job view model instance which is to be displayed.
        /// </summary>
        public JobVMBase CurrentJobViewModel
        {
            get
            {
                return (JobVMBase)GetValue(CurrentJobViewModelProperty);
            }
            set
            {
                SetValue(CurrentJobViewModelProperty, value);
            }
        }

        #endregion

        #region Fields

        private bool _disposed;
        private RelayCommand _homeButtonCommand;

        #endregion

        #region Properties

        /// <summary>
        /// The command to trigger the return to the job list from any-where.
        /// </summary>
        public ICommand HomeButtonClickCommand
        {
            get
            {
                if (_homeButtonCommand == null)
                {
                    // Home cancels the current view; it is only allowed from the job list or
                    // master playback, and not while an overlay is shown.
                    _homeButtonCommand = new RelayCommand(
                        param => { if (CurrentViewModel != null) CurrentViewModel.Cancel(); },
                        param => (CurrentViewModel is JobListVMBase || CurrentViewModel is MasterPlaybackVM) && !CurrentViewModel.OverlayIsActive);
                }
                return _homeButtonCommand;
            }
        }

        /// <summary>
        /// Used to check whether the application is closing or not.
        /// </summary>
        public bool IsAppClosing { get; private set; }

        #endregion

        #region Constructor

        public MasterVM()
        {
            // On exit the live volume, mute and device array state are copied back into the
            // options before saving, and only then are the jobs disposed.
            Application.Current.Exit += (s, e) =>
            {
                var options = Locator.Options;
                options.DeviceProfileManager.RememberArraySettings(DeviceHelper.SelectableDevices(JobStack.JobManager, CommonContracts.MediaSourceType.LiveDevice, true));
                options.Playback.Volume = GenericPlaybackController._volume;
                options.Playback.Mute = GenericPlaybackController._isMuted;

                Locator.Options.Save();
                Dispose();
                BurnHelper.ReleaseStaticObjects();
            };

            // load user options
            if (!Locator.Options.Load())
            {
                // just use the default settings
                AutoplayHandlersDefaults.Reset();
                Locator.Options.Save();
            }
            
            RecodeOptionsPerformance.CanChangeSettings = RecodeOptionsPerformance.ApplyCPUPerformanceValues();

            // Playback state is taken from the options after they are loaded, or after defaults
            // were saved.
            GenericPlaybackController._volume = Locator.Options.Playback.Volume;
            GenericPlaybackController._isMuted = Locator.Options.Playback.Mute;

            // check if Recode initialization was successful
            if (JobStack == null || !JobStack.IsInitOk)
            {
                // Without a working job stack nothing else can run, so the app shuts down and
                // skips profile setup.
                RecodeMessageBox.Show(
                    StringLoader.Load("idsAbortAppAndReinstall"),
                    "Contoso Recode",
                    null);
                Application.Current.Shutdown();
                return;
            }

            // Initialize recent profiles
            foreach (var device in JobStack.JobManager.AllDevices)
            {
                // A device gets its default profile as a recent entry only when it has none yet,
                // so existing user choices are kept.
                if(!Locator.Options.DevicesAndProfilesOptions.RecentProfiles.GetProfiles(device.Name).Any())
                {
                    var profile = JobStack.JobManager.GetProfileByGUID(device.DefaultProfileGUID);
                    if(profile != null)
                    {
                        Locator.Options.DevicesAndProfilesOptions.RecentProfiles.AddRecent(device.Name, profile.ProfileName);
                    }
                }
            }

            // init device and profile settings
            Locator.Options.DeviceProfileManager.InitializeDeviceArray(DeviceHelper.SelectableDevices(JobStack.JobManager, CommonContracts.MediaSourceType.LiveDevice, true));
        }

        #endregion

        #region HomeButtonHandling

        /// <summary>
        /// Enables or disables the home button
        /// </summary>
        public void EnableOrDisableHomeButton()
        {
            // While closing, command requery is skipped so view models are not asked to run
            // anything.
            if (!IsAppClosing && _homeButtonCommand != null)
            {
                _homeButtonCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion
        
        /// <summary>
        /// Restores the content of the current job presenter to avoid glitches.
        /// </summary>
        public void RefreshJobPresenter()
        {
            Locator.Instance.RefreshJobListViewModels();
        }

        public bool TrySelectView(string viewMode)
        {
            // An empty name or the current view counts as success without asking the current view
            // model to leave.
            if (string.IsNullOrEmpty(viewMode) || ViewMode == viewMode)
            {
                return true;
            }
            else if (CurrentViewModel != null && !CurrentViewModel.CanLeave())
            {
                return false;
            }

            // Setting ViewMode runs ViewMode_Changed, which looks up and sets CurrentViewModel.
            ViewMode = viewMode;
            return true;
        }

        #region Dependency Properties

        private static void ViewMode_Changed(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            MasterVM masterVM = (MasterVM)dependencyObject;
            // get view model by view mode name
            MainVMBase newVM = Locator.Instance.GetViewModel(e.NewValue.ToString());

            masterVM.CurrentViewModel = newVM;
        }

        private void CurrentViewModel_Changed(MainVMBase oldValue, MainVMBase newValue)
        {
            // special handling the first call of master playback, hold the old value to cancel
            PreviousJobListVMToCancel = oldValue is JobListVMBase
                                        && newValue is MasterPlaybackVM
                                            ? oldValue as JobListVMBase
                                            : null; 
            
            // Deactivate the old view before activating the new one so at most one main view is
            // active at a time.
            if (oldValue != null)
            {
                oldValue.IsActive = false;
            }
            if (newValue != null)
            {
                newValue.IsActive = true;
                // The home button's allowed state depends on the new view type, so it is requeried
                // after every switch.
                EnableOrDisableHomeButton();
            }
        }

        private static void CurrentJobViewModel_Changed(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((MasterVM)dependencyObject).CurrentJobViewModel_Changed(e.OldValue as JobVMBase, e.NewValue as JobVMBase);
        }

        private void CurrentJobViewModel_Changed(JobVMBase oldValue, JobVMBase newValue)
        {
            if (oldValue != null)
            {
                oldValue.IsActive = false;
            }
            if (newValue != null)
            {
                newValue.IsActive = true;
            }
        }

        #endregion

        #region Methods

        public void OnAppLoaded()
        {
            // load job stack and like checking files, devices furing this
            JobStack.Load();
        }

        public void OnAppClosing()
        {
            // Mark that the application is closing, a properly marked state helps to avoid any unwanted execution of commands on the view models.
            IsAppClosing = true;
            // Restore the state of jobs in editing so we don't overwrite the caches of the finishing jobs.
            this.Dispatcher.Invoke((Action)delegate
            {
                JobStack.ActiveJobs.RestoreFromCache(false);
                JobStack.DoFinalize();
            });

            if (CurrentViewModel != null)
            {
                CurrentViewModel.OnAppClosing();
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        private void Dispose(bool releaseManagedResources)
        {
            // Check to see if Dispose has already been called.
            if (!_disposed)
            {
                // Dispose all managed resources.
                if (releaseManagedResources)
                {
                    // Cancel any active viewmodel
                    if (CurrentViewModel != null)
                    {
                        // The current view is disposed and then cleared, which also sets it
                        // inactive through CurrentViewModel_Changed.
                        CurrentViewModel.Dispose();
                    }
                    CurrentViewModel = null;

                    // throw away our jobs
                    if (JobStack != null)
                    {
                        foreach (IRunnableJobContainer container in JobStack.Items)
                        {// just dispose
                            ((IDisposable)container).Dispose();
                        }
                    }
                }

                // Note that this is not thread safe.
                // Another thread could start disposing the object
                // after the managed resources are disposed,
                // but before the disposed flag is set to true.
                // If thread safety is necessary, it must be
                // implemented by the client.
            }
            // Setting the flag makes repeated calls do nothing, so the exit handler and a direct
            // Dispose do not release twice.
            _disposed = true;
        }
        #endregion
    }
}
