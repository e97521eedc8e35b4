/*
 * Backs a picture-in-picture wizard dialog: it builds a preview model and a settings model, fills
 * them at construction with the choices stored in the PiP configuration, and writes the current
 * choices back when SavePipSettings is called. While the dialog is loaded it attaches keyboard,
 * mouse and tab handlers to it, and the isPageLoaded flag keeps attach and detach paired. The
 * editor then reads the template path, thumbnail, background image, duration in frames and track
 * insert mode from the read-only properties, each of which falls back to an empty or default value
 * when a model is missing. A background image item model and a static set of pre-trim composite
 * commands sit alongside.
 */
using System;
using System.Windows.Input;
using Ellemex.License;
using SelleVan.Editing;
using SelleVan.Utilities;
using SelleVan.Common;
using SelleVan.Assets.Interface;
using System.Windows.Controls;
using System.ComponentModel;
using System.IO;
using System.Collections.ObjectModel;

namespace SelleVan.EditingUI
{
    public class PipWizardViewModel : ViewModeBase
    {
        public PipWizardViewModel()
        {
            // The preview model is created first because the settings model takes it as a
            // constructor argument; saved defaults are applied only once both exist.
            this.PreviewViewModel = new PipWizardPreviewModel();
            this.SettingViewModel = new PipWizardSettingsModel(this.PreviewViewModel);

            this.EffectSettings = new PipEffectSettings();
            if (this.EffectSettings != null)
            {
                this.EffectSettings.TrySetDefaultSetting(this.PreviewViewModel, this.SettingViewModel);
            }

            // The download link shows only when the PiP content limitation reads exactly 1 and the
            // content checker reports the PiP content as missing; any other limitation value hides
            // it without consulting the checker.
            this.IsDownloadContentVisible = LicenseHelper.GetLimitation(LicenseLimitationId.PiPContentLicense, false, false) == 1 
                ? ContentLicenseChecker.Instance.IsPiPMissing() 
                : false;
        }

        #region Injection
        public PipWizardSettingsModel SettingViewModel
        {
            get;
            set;
        }

        public PipWizardPreviewModel PreviewViewModel
        {
            get;
            set;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of this property builds a new command object that forwards the loaded element
        /// to OnPipLoaded.
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                return new DelegateCommand<object>((sender) => OnPipLoaded(sender));
            }
        }

        public ICommand UnLoadedCommand
        {
            get
            {
                return new DelegateCommand<object>((sender) => OnPipUnLoaded(sender));
            }
        }

        public ICommand IDownloadContentCommand
        {
            get
            {
                return new DelegateCommand<object>(DownloadContent);
            }
        }
        #endregion

        #region Event handing
        private void OnPipLoaded(object sender)
        {
            PipWizardDialog dialog = sender as PipWizardDialog;
            // Loaded can fire more than once for the same dialog, so the flag stops the handlers
            // from being attached a second time and firing twice per event.
            if (dialog != null && !this.isPageLoaded)
            {
                this.isPageLoaded = true;
                dialog.KeyDown += new KeyEventHandler(dialog_KeyDown);
                dialog.MouseDown += new MouseButtonEventHandler(dialog_MouseDown);
                dialog.WizardTabControl.SelectionChanged += new SelectionChangedEventHandler(WizardTabControl_SelectionChanged);
            }
        }

        /// <summary>
        /// Shows the upgrade message for the basic PiP application when it isn't licensed, and
        /// otherwise the message for the PiP Plus application.
        /// </summary>
        public static void ShowUpgradePipMessage()
        {
            IntPtr owner = AppSolution.MainWindowHandle;

            if (!LicenseHelper.IsApplicationAllowed(EllemexApplicationId.MakePictureInPicture))
            {
                LicenseHelper.ShowApplicationMessage(EllemexApplicationId.MakePictureInPicture, owner);
            }
            else
            {
                LicenseHelper.IsApplicationAllowed(EllemexApplicationId.MakePictureInPicturePlus);
                LicenseHelper.ShowApplicationMessage(EllemexApplicationId.MakePictureInPicturePlus, owner);
            }
        }

        /// <summary>
        /// Moving to the tab at index 1 puts keyboard focus on the dialog's OK button, which the
        /// code finds by name inside the parent element named PipWizardDlg.
        /// </summary>
        void WizardTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tabControl = sender as TabControl;
            PipWizardDialog dialog = tabControl.FindParentByName("PipWizardDlg") as PipWizardDialog;
            if (tabControl != null && dialog != null && tabControl.SelectedIndex == 1)
            {
                Button okBtn = dialog.FindName("OKButton") as Button;
                okBtn.Focus();
            }
        }

        /// <summary>
        /// Clicking anywhere in the dialog while a text box has focus clears keyboard focus, so the
        /// text box stops taking input.
        /// </summary>
        void dialog_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.FocusedElement is TextBox)
            {
                Keyboard.ClearFocus();
            }
        }

        void dialog_KeyDown(object sender, KeyEventArgs e)
        {
            // Marking Enter as handled keeps it from travelling further along the routed event
            // path, so the key only ends text editing.
            if (e.Key == Key.Return && Keyboard.FocusedElement is TextBox)
            {
                Keyboard.ClearFocus();
                e.Handled = true;
            }
        }

        private void OnPipUnLoaded(object sender)
        {
            PipWizardDialog dialog = sender as PipWizardDialog;
            if (dialog != null && this.isPageLoaded)
            {
                this.isPageLoaded = false;
                // Removing with new delegate instances works because delegates compare equal when
                // they have the same target and method, matching those attached in OnPipLoaded.
                dialog.KeyDown -= new KeyEventHandler(dialog_KeyDown);
                dialog.MouseDown -= new MouseButtonEventHandler(dialog_MouseDown);
                dialog.WizardTabControl.SelectionChanged -= new SelectionChangedEventHandler(WizardTabControl_SelectionChanged);
            }
        }

        private void DownloadContent(object param)
        {
            // The missing content id from the checker is cast straight to a web link id, so both
            // enumerations must share values for the right content page to open.
            EllemexSolution.DownloadContent((WebLinkId)ContentLicenseChecker.Instance.MissingPiPId);
        }
        #endregion

        /// <summary>
        /// Persists the current template, background, duration and insert choices through the
        /// nested settings object; failures inside are swallowed there.
        /// </summary>
        public void SavePipSettings()
        {
            this.EffectSettings.SaveSettings(this.PreviewViewModel, this.SettingViewModel);
        }
    
        protected override void Dispose(bool disposing)
        {
            if (this.PreviewViewModel != null)
            {
                this.PreviewViewModel.Dispose();
            }
            if (this.SettingViewModel != null)
            {
                this.SettingViewModel.Dispose();
            }
        }

        #region Functions for EditCore to get setting data which is necessary for inserting PiP effect
        /// <summary>
        /// Returns an empty string, not null, when no template is current, so callers test for
        /// emptiness.
        /// </summary>
        public string TemplatePath
        {
            get
            {
                if ((this.PreviewViewModel != null) && (this.PreviewViewModel.CurrentPipVM != null))
                {
                    return this.PreviewViewModel.CurrentPipVM.TemplateFile;
                }

                return "";
            }
        }

        public FrameSource TemplateThumbnail
        {
            get
            {
                if ((this.PreviewViewModel != null) && (this.PreviewViewModel.CurrentPipVM != null))
                {
                    return this.PreviewViewModel.CurrentPipVM.Thumbnail;
                }

                return null;
            }
        }

        public string BackgroundImagePath
        {
            get
            {
                if (this.PreviewViewModel != null)
                {
                    return this.PreviewViewModel.CurrentBackgroundImage;
                }

                return "";
            }
        }

        /// <summary>
        /// Gives the PiP length in frames. In auto-fill mode it uses the gap length the settings
        /// model reports; -1 from that call means no gap length is available, and the template's
        /// DefaultDuration is then scaled by 10,000,000 and converted at the current frame rate, so
        /// a DefaultDuration of 5 becomes 50,000,000 before conversion. Other modes return the
        /// template duration already held in frames, and a missing settings model gives 0.
        /// </summary>
        public long GapDuration
        {
            get
            {
                if (this.SettingViewModel != null)
                {
                    if (this.SettingViewModel.StretchOption == StretchOption.AutoFillTheGap)
                    {
                        long duration = this.SettingViewModel.GetGapDuration();

                        if (duration != -1)
                        {
                            return duration;
                        }
                        else
                        {
                            return RefTime.DurationToFrameCount((long)this.PreviewViewModel.CurrentPipVM.DefaultDuration * 10000000L, this.SettingViewModel.FrameRate);
                        }
                    }
                    else
                    {
                        return this.SettingViewModel.TemplateDuration;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Auto-fill always maps to the gap mode, whatever stretch type is stored; otherwise the
        /// stored stretch type is translated. Without a settings model the result is UsingGap.
        /// </summary>
        public TrackOperateMode InsertSettingMode
        {
            get
            {
                if (this.SettingViewModel != null)
                {
                    StretchType type = StretchType.InsertNewMode;
                    if (this.SettingViewModel.StretchOption == StretchOption.AutoFillTheGap)
                    {
                        type = StretchType.UseGapMode;
                    }
                    else
                    {
                        type = this.SettingViewModel.StretchType;
                    }

                    return PipWizardViewModel.ConvertStretchTypeToTrackOperateMode(type);
                }

                return TrackOperateMode.UsingGap;
            }
        }
        #endregion

        /// <summary>
        /// Unknown stretch types fall through to UsingGap, the same as the explicit gap case.
        /// </summary>
        private static TrackOperateMode ConvertStretchTypeToTrackOperateMode(StretchType type)
        {
            TrackOperateMode mode = TrackOperateMode.UsingGap;

            switch (type)
            {
                case StretchType.InsertNewMode:
                    {
                        mode = TrackOperateMode.InsertMode;
                    }
                    break;

                case StretchType.OverwriteMode:
                    {
                        mode = TrackOperateMode.OverwriteMode;
                    }
                    break;

                case StretchType.UseGapMode:
                    {
                        mode = TrackOperateMode.UsingGap;
                    }
                    break;

                default:
                    {
                        mode = TrackOperateMode.UsingGap;
                    }
                    break;
            }

            return mode;
        }

        [DefaultValue(false)]
        public bool IsDownloadContentVisible { get; set; }

        /// <summary>
        /// Holds the PiP choices read from the shared configuration at construction, applies them
        /// to fresh preview and settings models, and writes the models' current values back to the
        /// configuration.
        /// </summary>
        private sealed class PipEffectSettings
        {
            /// <summary>
            /// Takes a snapshot of the configuration when constructed; later configuration changes
            /// are not reflected here.
            /// </summary>
            public PipEffectSettings()
            {
                this.TemplateGuid = EditingSolution.Configuration.PipEffect.TemplateGuid;
                this.BackgroundThumbnail = EditingSolution.Configuration.PipEffect.BackgroundImageThumbnail;
                this.BackgroundImage = EditingSolution.Configuration.PipEffect.BackgroundImage;
                this.Duration = EditingSolution.Configuration.PipEffect.PipEffectDuration;
                this.InsertType = EditingSolution.Configuration.PipEffect.StretchType;
                this.InsertOption = EditingSolution.Configuration.PipEffect.StretchOption;
                this.UnexpandedCategory = EditingSolution.Configuration.PipEffect.PipUnexpandedCategory;
                this.ScrollPosition = EditingSolution.Configuration.PipEffect.ScrollPosition;
            }

            internal void SaveSettings(PipWizardPreviewModel prevModel, PipWizardSettingsModel settingModel)
            {
                // A null model makes the save a no-op rather than an error.
                if ((prevModel == null) || (settingModel == null))
                {
                    return;
                }

                try
                {
                    // A null current template throws here, and the empty catch below then skips
                    // every following assignment and the Save call.
                    EditingSolution.Configuration.PipEffect.TemplateGuid = prevModel.CurrentPipVM.PipAssetGuid;

                    // Empty background values leave the previously stored background in place
                    // instead of clearing it.
                    if (!string.IsNullOrEmpty(prevModel.CurrentBackgroundThumbnail))
                    {
                        EditingSolution.Configuration.PipEffect.BackgroundImageThumbnail = prevModel.CurrentBackgroundThumbnail;
                    }

                    if (!string.IsNullOrEmpty(prevModel.CurrentBackgroundImage))
                    {
                        EditingSolution.Configuration.PipEffect.BackgroundImage = prevModel.CurrentBackgroundImage;
                    }

                    // The duration is stored as time converted from frames and narrowed to int,
                    // and TrySetDefaultSetting converts it back to frames at the frame rate
                    // current then.
                    EditingSolution.Configuration.PipEffect.PipEffectDuration = (int)RefTime.FrameCountToDuration(settingModel.TemplateDuration, settingModel.FrameRate);
                    EditingSolution.Configuration.PipEffect.StretchType = settingModel.StretchType;
                    EditingSolution.Configuration.PipEffect.StretchOption = settingModel.StretchOption;
                    EditingSolution.Configuration.PipEffect.PipUnexpandedCategory = prevModel.UnexpandedCategory;
                    EditingSolution.Configuration.PipEffect.ScrollPosition = prevModel.ScrollPosition;
                    EditingSolution.Configuration.Save();
                }
                catch
                {

                }
            }

            /// <summary>
            /// Splits the stored category string on semicolons, collecting only segments that end
            /// with one: "A;B;" yields A and B, while "A;B" yields only A and an empty string
            /// yields nothing. A null string throws from IndexOf, which the caller's catch absorbs.
            /// </summary>
            private Collection<string> ParseUnexpandedCategoryString()
            {
                Collection<string> categorys = new Collection<string>();
                string categoryStr = this.UnexpandedCategory;
                int startIndex = 0;
                int endIndex = categoryStr.IndexOf(";", startIndex);
                while (endIndex != -1)
                {
                    string category = categoryStr.Substring(startIndex, endIndex - startIndex);
                    categorys.Add(category);
                    startIndex = endIndex + 1;
                    endIndex = categoryStr.IndexOf(";", startIndex);
                }
                return categorys;
            }

            /// <summary>
            /// Restores the saved choices into the models: collapses the categories listed as
            /// unexpanded, selects the saved template, restores scroll position and background,
            /// then the stretch option, stretch type and duration. Any exception ends the restore
            /// silently, leaving whatever was applied up to that point.
            /// </summary>
            internal void TrySetDefaultSetting(PipWizardPreviewModel prevModel, PipWizardSettingsModel settingModel)
            {
                if ((prevModel == null) || (settingModel == null))
                {
                    return;
                }

                try
                {
                    Collection<string> unExpandedCategories = new Collection<string>();
                    unExpandedCategories = ParseUnexpandedCategoryString();
                    CategoryViewModel categoryViewModel = prevModel.TemplateCategoryViewModel;
                    int selCount = 0;
                    // Only direct children that are static groups are examined; other tree items
                    // are skipped.
                    foreach (TreeViewItemViewModel item in categoryViewModel.Children)
                    {
                        StaticGroupViewModel groupVM = item as StaticGroupViewModel;
                        if (groupVM != null)
                        {
                            if (unExpandedCategories.IndexOf(groupVM.Name) != -1)
                            {
                                groupVM.IsExpanded = false;
                            }
                            foreach (TreeViewItemViewModel subiItem in groupVM.Children)
                            {
                                PipAssetViewModel pipAsset = subiItem as PipAssetViewModel;
                                // The selCount counter lets this clear only the first asset,
                                // across all groups, whose id differs from the saved one, so at
                                // most one other asset loses its selection.
                                if (selCount == 0 && pipAsset != null && pipAsset.PipAssetGuid != this.TemplateGuid)
                                {
                                    pipAsset.IsSelected = false;
                                    pipAsset.IsCurrentTemplate = false;
                                    selCount = selCount + 1;
                                }
                                if (pipAsset != null && pipAsset.PipAssetGuid == this.TemplateGuid)
                                {
                                    pipAsset.IsCurrentTemplate = true;
                                    pipAsset.IsExpanded = true;
                                    pipAsset.IsSelected = true;
                                    // The break leaves only the current group's loop, so later
                                    // groups are still scanned and their categories collapsed.
                                    break;
                                }
                            }
                        }
                    }

                    prevModel.ScrollPosition = this.ScrollPosition;

                    // Falls back to the first background in the list when none is current, so a
                    // background is chosen even without a saved match.
                    if (prevModel.CurrentBkImgViewModel == null)
                    {
                        if (prevModel.BackgroundImageList.Count > 0)
                        {
                            prevModel.CurrentBkImgViewModel = prevModel.BackgroundImageList[0];
                        }
                    }

                    // The saved thumbnail picks the list item, and the image path comes from that
                    // item rather than from the saved image value. The loop doesn't stop on a
                    // match, so when several items share a thumbnail the last one wins.
                    if (prevModel.BackgroundImageList.Count > 0 && !string.IsNullOrEmpty(this.BackgroundThumbnail) && !string.IsNullOrEmpty(this.BackgroundImage))
                    {
                        foreach (PipWizardBackgroundImageViewModel item in prevModel.BackgroundImageList)
                        {
                            if (item.BackgroundThumbnail == this.BackgroundThumbnail)
                            {
                                prevModel.CurrentBkImgViewModel = item;
                                prevModel.CurrentBackgroundThumbnail = this.BackgroundThumbnail;
                                prevModel.CurrentBackgroundImage = item.BackgroundImageName;
                            }
                        }
                    }

                    // A saved FillMarkedRange option skips the whole block, leaving the settings
                    // model's own stretch option, type and duration untouched.
                    if (this.InsertOption != StretchOption.FillMarkedRange)
                    {
                        // A saved auto-fill option applies only when auto-fill is enabled; if it's
                        // disabled, neither branch runs and the model keeps its current option.
                        if ((this.InsertOption == StretchOption.AutoFillTheGap) && settingModel.IsAutoFillGapEnabled)
                        {
                            settingModel.StretchOption = StretchOption.AutoFillTheGap;
                        }
                        else if (this.InsertOption != StretchOption.AutoFillTheGap)
                        {
                            settingModel.StretchOption = StretchOption.ClipOrPadTemplate;
                        }

                        // A saved gap or overwrite type is honoured only when that mode is
                        // enabled; every other case falls back to inserting a new track.
                        if (settingModel.IsUseGapEnabled && (this.InsertType == StretchType.UseGapMode))
                        {
                            settingModel.StretchType = StretchType.UseGapMode;
                        }
                        else if (settingModel.IsOverWriteEnabled && (this.InsertType == StretchType.OverwriteMode))
                        {
                            settingModel.StretchType = StretchType.OverwriteMode;
                        }
                        else
                        {
                            settingModel.StretchType = StretchType.InsertNewMode;
                        }

                        // The saved time is converted to frames at the current frame rate and
                        // applied only inside the model's range. With a minimum of 30 and a
                        // maximum of 300 frames, a stored value converting to 150 frames is
                        // applied, while one converting to 600 is ignored and the default stays.
                        long durationFrameCount = RefTime.DurationToFrameCount(this.Duration, settingModel.FrameRate);
                        if ((durationFrameCount >= settingModel.MinDuration) && (durationFrameCount <= settingModel.MaxDuration))
                        {
                            settingModel.TemplateDuration = durationFrameCount;
                        }
                    }
                }
                catch
                {

                }
            }

            private Guid TemplateGuid;
            private StretchType InsertType;
            private StretchOption InsertOption;
            private string UnexpandedCategory;
            private string BackgroundThumbnail;
            private string BackgroundImage;
            private long Duration;
            private double ScrollPosition;
        }
        private PipEffectSettings EffectSettings;
        /// <summary>
        /// True between a handled Loaded and the matching Unloaded; it pairs handler attachment
        /// with removal.
        /// </summary>
        private bool isPageLoaded;
    }

    /// <summary>
    /// Represents one selectable background image with a thumbnail of fixed width whose height
    /// follows the image's aspect ratio.
    /// </summary>
    public class PipWizardBackgroundImageViewModel : ViewModeBase
    {
        public PipWizardBackgroundImageViewModel(string imageName, string thumbnailName, double aspectRatio)
        {
            this.ImgName = imageName;
            this.ThumbnailName = thumbnailName;
            // The width field's initializer runs before this constructor body, so the height uses
            // 44. For a ratio of 16/9 the height is 44 / 1.777… = 24.75, truncated by the cast to
            // 24.
            this.BkImgThumbnailHeight = (long)(this.BkImgThumbnailWidth / aspectRatio);
        }

        public long ThumbnailWidth
        {
            get
            {
                return BkImgThumbnailWidth;
            }
        }

        public long ThumbnailHeight
        {
            get
            {
                return BkImgThumbnailHeight;
            }
        }

        public string BackgroundImageName
        {
            get
            {
                return this.ImgName;
            }
            // Unlike BackgroundThumbnail, this setter raises no change notification, so bindings
            // don't see a new image name.
            set
            {
                this.ImgName = value;
            }
        }

        public string BackgroundThumbnail
        {
            get
            {
                return this.ThumbnailName;
            }
            set
            {
                this.ThumbnailName = value;
                OnPropertyChanged("BackgroundThumbnail");
            }
        }

        public override string AutomationId
        {
            get
            {
                // Built from the image file name without folder or extension, so two backgrounds
                // with the same base name in different folders get the same automation id.
                return "BackgroundImage." + Path.GetFileNameWithoutExtension(BackgroundImageName);
            }
        }

        public override string ToString()
        {
            return Path.GetFileNameWithoutExtension(BackgroundImageName);
        }

        private string ImgName;
        private string ThumbnailName;
        private long BkImgThumbnailWidth = 44;
        private long BkImgThumbnailHeight;
    }
    public static class PreTrimCommands
    {
        /// <summary>
        /// Each command is a single static instance shared across the whole process for the type's
        /// lifetime, so anything registered with it stays registered until it is removed.
        /// </summary>
        public static readonly CompositeCommand ZoomInCommand = new CompositeCommand();
        public static readonly CompositeCommand ZoomOutCommand = new CompositeCommand();
        public static readonly CompositeCommand PlayPauseCommand = new CompositeCommand();
        public static readonly CompositeCommand StopCommand = new CompositeCommand();
        public static readonly CompositeCommand SeekFrameCommand = new CompositeCommand();
        public static readonly CompositeCommand ScrollToLeftCommand = new CompositeCommand();
        public static readonly CompositeCommand ScrollToRightCommand = new CompositeCommand();
        public static readonly CompositeCommand MarkInCommand = new CompositeCommand();
        public static readonly CompositeCommand MarkOutCommand = new CompositeCommand();
        public static readonly CompositeCommand MakeSubClipCommand = new CompositeCommand();
        public static readonly CompositeCommand PreTrimDlgOKCommand = new CompositeCommand();

        /// <summary>
        /// This second group of mark-in, mark-out and tag commands are separate instances from
        /// MarkInCommand and MarkOutCommand above.
        /// </summary>
        public static readonly CompositeCommand SetMarkInCommand = new CompositeCommand();
        public static readonly CompositeCommand SetMarkOutCommand = new CompositeCommand();
        public static readonly CompositeCommand AddTagCommand = new CompositeCommand();
        public static readonly CompositeCommand RemoveTagCommand = new CompositeCommand();
    }
}
