/*
 * Singleton holding editing preferences for a settings view it creates and uses as that view's
 * data context. Default durations live in the view's editors behind private pass-through
 * properties, while the flags and sizes are dependency properties. Load copies stored values into
 * both, Save writes them back and applies background rendering changes to the preview, and Reset
 * restores defaults on screen only, leaving stored values untouched until Save runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Utilities;

namespace SelleVan.EditingUI
{
    public class DurationSettings : DependencyObject
    {

        /// <summary>
        /// Dependency properties give the view binding targets; these metadata values apply only
        /// until Load assigns stored ones.
        /// </summary>
        public static readonly DependencyProperty IsBackgroundRenderingEnabledProperty =
            DependencyProperty.Register("IsBackgroundRenderingEnabled", typeof(bool), typeof(DurationSettings),
                new UIPropertyMetadata(false));

        public static readonly DependencyProperty PictureBRResolutionProperty =
            DependencyProperty.Register("PictureBRResolution", typeof(int), typeof(DurationSettings),
                new UIPropertyMetadata(8));

        public static readonly DependencyProperty IsAutomaticRemoveBlackBarProperty =
            DependencyProperty.Register("IsAutomaticRemoveBlackBar", typeof(bool), typeof(DurationSettings),
                new UIPropertyMetadata(false));
        public static readonly DependencyProperty DefaultScaleModeProperty =
            DependencyProperty.Register("DefaultScaleMode", typeof(int), typeof(DurationSettings),
                new UIPropertyMetadata(0));


        public static readonly DependencyProperty BackgroundRenderingSensitivityProperty =
            DependencyProperty.Register("BackgroundRenderingSensitivity", typeof(int), typeof(DurationSettings),
                new UIPropertyMetadata(0));

        #region Properties

        /// <summary>
        /// Double-checked creation under a lock on the type object. The first access must happen on
        /// an STA thread, since the constructor creates a UserControl, and the new DependencyObject
        /// belongs to that thread's dispatcher.
        /// </summary>
        public static DurationSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (typeof(DurationSettings))
                    {
                        if (_instance == null)
                        {
                            _instance = new DurationSettings();
                        }
                    }
                }

                return _instance;
            }
        }

        public UserControl View
        {
            get { return _view; }
        }

        /// <summary>
        /// Reads and writes the view's editor, so these durations exist only in the UI until Save
        /// copies them to the asset configuration.
        /// </summary>
        private int PictureDuration
        {
            get { return _view.PictureDurationEditor.Value; }
            set { _view.PictureDurationEditor.Value = value; }
        }

        private int TextEffectDuration
        {
            get { return _view.TextEffectDurationEditor.Value; }
            set { _view.TextEffectDurationEditor.Value = value; }
        }

        private int MasterEffectDuration
        {
            get { return _view.MasterEffectDurationEditor.Value; }
            set { _view.MasterEffectDurationEditor.Value = value; }
        }

        private int VideoTransitionDuration
        {
            get { return _view.VideoTransitionDurationEditor.Value; }
            set { _view.VideoTransitionDurationEditor.Value = value; }
        }

        private int AudioTransitionDuration
        {
            get { return _view.AudioTransitionDurationEditor.Value; }
            set { _view.AudioTransitionDurationEditor.Value = value; }
        }

        /// <summary>
        /// True when the license grants no background rendering, i.e. a limitation value of zero or
        /// less.
        /// </summary>
        public bool IsBackgroundRenderingLimited
        {
            get { return LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.Background_Rendering) <= 0; }
        }


        public bool IsBackgroundRenderingEnabled
        {
            get { return (bool)GetValue(IsBackgroundRenderingEnabledProperty); }
            set { SetValue(IsBackgroundRenderingEnabledProperty, value); }
        }

        public int PictureBRResolution
        {
            get { return (int)GetValue(PictureBRResolutionProperty); }
            set { SetValue(PictureBRResolutionProperty, value); }
        }

        public bool IsAutomaticRemoveBlackBar
        {
            get { return (bool)GetValue(IsAutomaticRemoveBlackBarProperty); }
            set { SetValue(IsAutomaticRemoveBlackBarProperty, value); }
        }

        public int DefaultScaleMode
        {
            get { return (int)GetValue(DefaultScaleModeProperty); }
            set { SetValue(DefaultScaleModeProperty, value); }
        }

        public int BackgroundRenderingSensitivity
        {
            get { return (int)GetValue(BackgroundRenderingSensitivityProperty); }
            set { SetValue(BackgroundRenderingSensitivityProperty, value); }
        }
        #endregion

        #region Initialization & Finalization

        private DurationSettings()
        {
            _view = new ConfigureSetting();
            _view.DataContext = this;

            // The upgrade handler is attached only if the view holds a LicensableCheckBox with
            // this name.
            LicensableCheckBox keyFrameEnableCheckBox = _view.FindName("BackgroundRenderingCheckBox") as LicensableCheckBox;
            if (keyFrameEnableCheckBox != null)
            {
                keyFrameEnableCheckBox.TriggerUpgrade += keyFrameEnableCheckBox_TriggerUpgrade;
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Shows the license limitation message, owned by the main window, only while background
        /// rendering is still limited.
        /// </summary>
        void keyFrameEnableCheckBox_TriggerUpgrade(object sender, RoutedEventArgs e)
        {
            if (LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.Background_Rendering) <= 0)
            {
                LicenseHelper.ShowLimitationMessage(Ellemex.License.LicenseLimitationId.Background_Rendering, AppSolution.MainWindowHandle);
            }          
        }


        public void Load()
        {
            PictureDuration = AssetsManager.AssetConfiguration.PictureDuration;
            TextEffectDuration = AssetsManager.AssetConfiguration.TextDuration;
            MasterEffectDuration = AssetsManager.AssetConfiguration.EffectDuration;
            VideoTransitionDuration = AssetsManager.AssetConfiguration.VideoTransitionDuration;
            AudioTransitionDuration = AssetsManager.AssetConfiguration.AudioTransitionDuration;
            IsBackgroundRenderingEnabled = EditingSolution.Configuration.BGRendering.IsEnabled;
            // Only the image size is guarded: if the registry read throws, the property keeps its
            // previous value (8 before any Load); if only the write-back throws, the chosen value
            // stays in memory. The remaining settings still load either way.
            try
            {
                PictureBRResolution = RegistryHelper.GetImageBRSize();
                // A negative stored size means none was saved yet; one is picked from the
                // processor count (4 or fewer cores give 2, 6 give 4, 8 or more give 8) and saved
                // so later loads reuse it.
                if (PictureBRResolution < 0)
                {
                    int cpuCount = Environment.ProcessorCount;
                    if (cpuCount <= 4)
                    {
                        PictureBRResolution = 2;
                    }
                    else if (cpuCount >= 8)
                    {
                        PictureBRResolution = 8;
                    }
                    else
                    {
                        PictureBRResolution = 4;
                    }
                    RegistryHelper.SetImageBRSize(PictureBRResolution);

                }

            }
            catch (Exception)
            {

            }
            IsAutomaticRemoveBlackBar = EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar;
            // DefaultScale is held as an int in DefaultScaleMode and cast back to DefaultScaleType
            // on Save.
            DefaultScaleMode = (int)EditingSolution.Configuration.Editing.DefaultScale;
        }

        public void Save()
        {
            AssetsManager.AssetConfiguration.PictureDuration = PictureDuration;
            AssetsManager.AssetConfiguration.TextDuration = TextEffectDuration;
            AssetsManager.AssetConfiguration.EffectDuration = MasterEffectDuration;
            AssetsManager.AssetConfiguration.VideoTransitionDuration = VideoTransitionDuration;
            AssetsManager.AssetConfiguration.AudioTransitionDuration = AudioTransitionDuration;

            // Analytics events fire only on a change of state, so this comparison must read the
            // configuration before it is overwritten below.
            if (IsBackgroundRenderingEnabled && !EditingSolution.Configuration.BGRendering.IsEnabled)
            {
                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Enable Background Rendering > On", "Background Rendering", "Editing screen");
            }
            else if (!IsBackgroundRenderingEnabled && EditingSolution.Configuration.BGRendering.IsEnabled)
            {
                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Enable Background Rendering > Off", "Background Rendering", "Editing screen");
            }
            // The old size is read before the new one is written so a change can trigger
            // re-rendering.
            int oldPicSize = RegistryHelper.GetImageBRSize();
            RegistryHelper.SetImageBRSize(PictureBRResolution);

            EditingSolution.Configuration.BGRendering.IsEnabled = IsBackgroundRenderingEnabled;

            if (EditingViewSolution.EditViewModel != null && EditingViewSolution.PreivewView.BGRendering != null)
            {
                EditingViewSolution.PreivewView.BGRendering.EnableBR(IsBackgroundRenderingEnabled);
                // After a size change with rendering on, the whole preview is queued again: its
                // length in frames is converted to a time span with the project frame rate and
                // passed as the region starting at 0.
                if ((oldPicSize != PictureBRResolution) && IsBackgroundRenderingEnabled)
                {
                    long jobSize = RefTime.FrameCountToDuration(EditingViewSolution.EditViewModel.PreviewViewModel.Duration, EditingViewSolution.Current.Setting.FrameRate.DoubleValue);
                    EditingViewSolution.PreivewView.BGRendering.UpdateBRRegion(0, jobSize);
                }
            }



            EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar = IsAutomaticRemoveBlackBar;
            EditingSolution.Configuration.Editing.DefaultScale = (DefaultScaleType)DefaultScaleMode;

            EditingSolution.TimelineScaleSelection = null;

        }

        /// <summary>
        /// Resets only on-screen values; PictureBRResolution and BackgroundRenderingSensitivity
        /// keep theirs, and nothing is stored until Save. Black-bar removal resets to true, unlike
        /// its false metadata default.
        /// </summary>
        public void Reset()
        {
            PictureDuration = 4;
            TextEffectDuration = 4;
            MasterEffectDuration = 4;
            VideoTransitionDuration = 1;
            AudioTransitionDuration = 1;
            IsBackgroundRenderingEnabled = false;
            IsAutomaticRemoveBlackBar = true;
            DefaultScaleMode = 0;
        }

        #endregion
        #region Members

        private static DurationSettings _instance;

        private ConfigureSetting _view;

        #endregion
    }
}
