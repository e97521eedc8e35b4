/*
 * Provides static UI helpers for two jobs: inserting picture-in-picture layouts built by a wizard
 * dialog, and removing black bars from image or video items. DisplayPipWizard and
 * RidBlackBars_temp share the same opening steps. They pick an insertion target (an easy-mode
 * track item marked with an insert line, or the timeline position) and refuse to insert inside an
 * existing PiP or composite item. They then build items through PiPHelper and apply them. The
 * other black-bar methods decide from rotation-corrected aspect ratios whether an item is narrower
 * than the project, then add or remove a pillar-box filler effect. Every edit is bracketed by a
 * History.Start/Commit pair on EditingViewSolution.Current, so each operation is one undo step.
 */
using Ellemex.License;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The PIP(picutre in picture) wizard helper class.
    /// </summary>
    public sealed class PipWizardHelper
    {
        /// <summary>
        /// The constructor is private, so the class cannot be instantiated; every member is called
        /// statically.
        /// </summary>
        private PipWizardHelper()
        {
        }

        /// <summary>
        /// Display the pip wizard dialog.
        /// </summary>
        public static void DisplayPipWizard()
        {
            // The view model is disposed only after the dialog has closed and the apply step has
            // read its template, background, gap and insert-mode values.
            using (PipWizardViewModel vm = new PipWizardViewModel())
            {
                // Stays null in timeline mode. Later, a non-null value selects the easy-mode
                // branch for start time, selector clearing and TrackOperateMode.CanEnableGap.
                EasyModeVideoItemViewModel emptyItem = null;
                // Set only when the cursor is at time 0 over an item that is not a movie theme; it
                // forces the final start time to 0.
                bool isFirstMtItem = false;
                if (EditingViewSolution.EditViewModel.IsEasyModeView)
                {
                    EasyModeViewModel easyModeVm = EditingViewSolution.EditViewModel.CurrentEasyModel;
                    if (easyModeVm != null)
                    {
                        bool isMovieTheme = false;
                        // Stops at the first movie-theme item. isMovieTheme therefore ends true if
                        // any child is a movie theme, and false otherwise, including when the
                        // track has no video items.
                        foreach (TreeViewItemViewModel trackItem in easyModeVm.VideoTrack.Children)
                        {
                            EasyModeVideoItemViewModel easyModeVideoTrackItem = trackItem as EasyModeVideoItemViewModel;
                            if (easyModeVideoTrackItem != null)
                            {
                                isMovieTheme = easyModeVideoTrackItem.IsMovieTheme;
                                if (isMovieTheme)
                                {
                                    break;
                                }
                            }
                        }

                        // Finds the track item under the cursor; the result is null when the
                        // cursor lies past every item.
                        emptyItem = easyModeVm.VideoTrack.GetItemByTime(easyModeVm.CurrentTime);
                        if (emptyItem != null)
                        {
                            if (emptyItem.IsMovieTheme)
                            {
                                // A movie-theme item at time 0 gets the insert line behind it. A
                                // theme item later on the track moves the target to the
                                // second-to-last child, which gets a front insert line. That path
                                // needs at least two children.
                                if (emptyItem.StartTime == 0)
                                {
                                    emptyItem.IsBehindInsertLineVisible = true;
                                    emptyItem.IsFrontInsertLineVisible = false;
                                }
                                else
                                {
                                    emptyItem = easyModeVm.VideoTrack.Children[easyModeVm.VideoTrack.Children.Count - 2] as EasyModeVideoItemViewModel;
                                    emptyItem.IsBehindInsertLineVisible = false;
                                    emptyItem.IsFrontInsertLineVisible = true;
                                }
                            }
                            else
                            {
                                // For an ordinary item, a cursor at exactly 0 marks the front
                                // insert line and flags insertion at the very start; any other
                                // cursor time marks the line behind the item.
                                if (easyModeVm.CurrentTime == 0)
                                {
                                    isFirstMtItem = true;
                                    emptyItem.IsBehindInsertLineVisible = false;
                                    emptyItem.IsFrontInsertLineVisible = true;
                                }
                                else
                                {
                                    emptyItem.IsBehindInsertLineVisible = true;
                                    emptyItem.IsFrontInsertLineVisible = false;
                                }
                            }
                        }
                        else
                        {
                            // The cursor is past all items, so the target becomes the last child,
                            // or the second-to-last child when a movie theme exists on the track.
                            // Either way the target shows its front insert line.
                            if (isMovieTheme)
                            {
                                emptyItem = easyModeVm.VideoTrack.Children[easyModeVm.VideoTrack.Children.Count - 2] as EasyModeVideoItemViewModel;
                            }
                            else
                            {
                                emptyItem = easyModeVm.VideoTrack.Children.Last() as EasyModeVideoItemViewModel;
                            }

                            emptyItem.IsBehindInsertLineVisible = false;
                            emptyItem.IsFrontInsertLineVisible = true;
                        }
                    }
                }
                else
                {
                    // In timeline mode, insertion is refused when the cursor falls strictly inside
                    // any PiP-group or composite item.
                    TimelineViewModel timelineViewModel = EditingViewSolution.EditViewModel.CurrentTimeline;

                    List<VisualItemViewModel> itemViewModels = timelineViewModel.GetAllItems();
                    List<VisualItemViewModel> pipObjs = new List<VisualItemViewModel>();

                    foreach (VisualItemViewModel viewModel in itemViewModels)
                    {
                        if (viewModel.GroupType == ItemGroupType.PiP || viewModel.DataModel is CompositeItem)
                        {
                            pipObjs.Add(viewModel);
                        }
                    }

                    if (pipObjs.Count > 0)
                    {
                        long currentTimeTemp = timelineViewModel.CurrentTime;

                        // The bounds are exclusive. For an item starting at 100 with duration 50,
                        // a cursor at 120 blocks insertion, while a cursor at exactly 100 or 150
                        // is allowed.
                        if (pipObjs.Count(i => currentTimeTemp > i.StartTime && currentTimeTemp < i.StartTime + i.Duration) > 0)
                        {
                            MessageBox.Show(new TextBlock() { Text = Strings.EditingUIUnableInsertPiPObjects, TextWrapping = System.Windows.TextWrapping.Wrap }, null, MessageBoxButtons.Close, MessageBoxImage.Exclamation);

                            return;
                        }
                    }
                }

                // Modeless dialogs are closed before the modal wizard opens.
                AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);
                bool? displayResult = new PipWizardDialog() { DataContext = vm }.ShowDialog();

                // The insert-line markers are cleared whether the wizard was accepted or
                // cancelled.
                if (emptyItem != null)
                {
                    emptyItem.IsFrontInsertLineVisible = false;
                    emptyItem.IsBehindInsertLineVisible = false;
                }

                // ShowDialog returns a nullable bool; a null result counts the same as a cancel.
                if (displayResult is true)
                {
                    // In timeline mode, a license limit of zero or less for PiP visual objects
                    // ends the call with no change; easy mode skips this check.
                    if (!EditingViewSolution.EditViewModel.IsEasyModeView && LicenseHelper.GetLimitationValue(LicenseLimitationId.PipVisualObjectCount) <= 0) return;

                    var timeline = EditingViewSolution.Current.Movie as Timeline;
                    // Parsing starts at 0 in easy mode and at the timeline position otherwise. The
                    // real start time is recomputed below, before the items are applied.
                    long startTime = emptyItem != null ? 0 : timeline.CurrentTime;
                    // The wizard stores the gap as a frame count. It is converted here to a
                    // duration at the project frame rate before parsing; the apply call further
                    // down receives the raw frame count instead.
                    long gapDuration = RefTime.FrameCountToDuration(vm.GapDuration, EditingViewSolution.Current.Setting.FrameRate.DoubleValue);
                    // A null result means nothing could be built, and the whole apply block is
                    // skipped.
                    IDictionary<int, IList<VisualItem>> itemList = PiPHelper.ParsePIPWizard(vm.TemplatePath, vm.BackgroundImagePath, gapDuration, startTime, timeline);
                    if (itemList != null)
                    {
                        // Selectors are cleared and focus is returned to whichever view, timeline
                        // or easy mode, will receive the inserted items.
                        if (emptyItem == null && EditingViewSolution.EditViewModel.CurrentTimeline != null)
                        {
                            EditingViewSolution.EditViewModel.CurrentTimeline.ClearAllSelectors();

                            if (EditingViewSolution.EditViewModel.CurrentTimeline.TimelineEventHelper != null)
                            {
                                EditingViewSolution.EditViewModel.CurrentTimeline.TimelineEventHelper.FocusTimeline();
                            }
                        }
                        else if (emptyItem != null && EditingViewSolution.EditViewModel.CurrentEasyModel != null)
                        {
                            EditingViewSolution.EditViewModel.CurrentEasyModel.ClearAllSelectors();

                            if (EditingViewSolution.EditViewModel.CurrentEasyModel.EasyModeEventHelper != null)
                            {
                                EditingViewSolution.EditViewModel.CurrentEasyModel.EasyModeEventHelper.FocusEasyMode();
                            }
                        }

                        if (isFirstMtItem)
                        {
                            startTime = 0;
                        }
                        else
                        {
                            // In easy mode, an empty placeholder item is filled from its own
                            // start, while any other item is inserted after its end. For example,
                            // start 2000 and duration 500 give 2500. In timeline mode the timeline
                            // position is used.
                            startTime = emptyItem != null
                                                ? emptyItem is EasyModeEmptyVideoItemViewModel ? emptyItem.StartTime : emptyItem.StartTime + emptyItem.Duration
                                                : timeline.CurrentTime;
                        }

                        // Wizard settings are saved only after a successful parse, so a cancelled
                        // or failed wizard leaves them untouched.
                        vm.SavePipSettings();
                        // All per-track item lists are flattened into one list so the first-time
                        // timeline setting checks see every new item.
                        List<VisualItem> itemsToBeChecked = new List<VisualItem>();
                        if (itemList != null)
                        {
                            foreach (KeyValuePair<int, IList<VisualItem>> itemPair in itemList)
                            {
                                foreach (VisualItem item in itemPair.Value)
                                {
                                    itemsToBeChecked.Add(item);
                                }
                            }
                        }

                        TimelineSettingHelper.CheckTimelineSettingFirstTime(itemsToBeChecked);
                        TimelineSettingHelper.CheckLimitedTLSettingFirstTime(itemsToBeChecked);
                        // Start and Commit wrap ApplyPiPToTimeline so the whole insertion becomes
                        // one undo step named "PIPWizard", with OnTimelineChanged passed to the
                        // history.
                        EditingViewSolution.Current.History.Start("PIPWizard", (Action)EditingViewSolution.OnTimelineChanged);
                        // Easy mode always uses TrackOperateMode.CanEnableGap; timeline mode uses
                        // the insert mode the user picked in the wizard.
                        PiPHelper.ApplyPiPToTimeline(EditingViewSolution.Current.Movie as Timeline, itemList, vm.BackgroundImagePath, vm.TemplateThumbnail.FrameOnLocal.AbsoluteUri, vm.GapDuration, startTime, emptyItem != null ? TrackOperateMode.CanEnableGap : vm.InsertSettingMode);
                        EditingViewSolution.Current.History.Commit();

                        // In easy mode the view scrolls to keep the time cursor visible and then
                        // seeks to the start of the inserted items.
                        if (EditingViewSolution.EditViewModel.IsEasyModeView)
                        {
                            EditingViewSolution.EditViewModel.CurrentEasyModel.ScrollKeepTimeCursorVisible();
                            EditingViewSolution.EditViewModel.CurrentEasyModel.SeekToPosition(startTime);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Undo rid all black bars.
        /// </summary>
        /// <param name="model">Source item.</param>
        public static void UndoRidBlackBars(VisualItem model)
        {
            // Acts only on a source item that already has a pillar-box effect; anything else,
            // including null, is ignored.
            if (model != null && model is SourceItem && (model as SourceItem).IsExistPillarBoxEffect)
            {
                // The effect's visibility selects both the undo entry name and whether the
                // property panel is refreshed afterwards.
                var isVisible = (model as SourceItem).IsEffectItemVisiable(EffectGuids.PillarBoxFiller);
                var action = isVisible ? "UndoRidBlackBars" : "RemoveHiddenPillarBoxFiller";
                // The removal is recorded as one undo step under the name chosen above.
                EditingViewSolution.Current.History.Start(action, (Action)EditingViewSolution.OnTimelineChanged);
                (model as SourceItem).RemoveCustomEffect(EffectGuids.PillarBoxFiller);
                if (isVisible)
                {
                    if (EditingViewSolution.EditViewModel.PropertyViewModel != null)
                    {
                        // Only a visible filler needs the property panel updated; a hidden one is
                        // removed without touching it.
                        EditingViewSolution.EditViewModel.PropertyViewModel.UpdatePropertiesForRidBlackBars(false, true);
                    }
                }

                EditingViewSolution.Current.History.Commit();
            }
        }

        /// <summary>
        /// Judge whether should auto rid black bars.
        /// </summary>
        /// <param name="model">New source item</param>
        /// <returns></returns>
        public static bool ShouldAutoRidBlackBars(VisualItem model)
        {
            // Only image and video items qualify, and NVArt assets are excluded.
            SourceItem srcItem = model as SourceItem;
            if (srcItem == null
                || ((!(srcItem is ImageItem) && !(srcItem is VideoItem))
                    || srcItem.AssetType == AssetType.NVArt))
            {
                return false;
            }

            // Auto removal also needs the configuration switch on and an item whose resolved
            // default scale is not Fit. The aspect test in CanRidBlackBars then decides.
            if (!EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar
                || srcItem.ResolveDefaultScale(EditingViewSolution.Current.Setting) == DefaultScaleType.Fit)
            {
                return false;
            }

            return CanRidBlackBars(srcItem);
        }

        /// <summary>
        /// Whether a source item can rid black bars.
        /// </summary>
        /// <param name="model">Source item</param>
        /// <returns></returns>
        public static bool CanRidBlackBars(VisualItem model)
        {
            // assetAspectRatio starts at -1. An item of any other type returns before it is used,
            // and a non-positive ratio is rejected below.
            bool isRotated = false;
            double assetAspectRatio = -1;
            if (model is VideoItem)
            {
                int iWidth = model.AssetID.MediaAsset.Resolution.Width;
                int iHeight = model.AssetID.MediaAsset.Resolution.Height;

                // For video, the display aspect ratio is width × PAR width ÷ (height × PAR
                // height). As a worked example, 1440×1080 with a 4:3 PAR gives 1440×4 ÷ (1080×3) ≈
                // 1.778.
                Size sizePAR = TimelineViewModel.GetPixelAspectRatio(iWidth, iHeight, model.AssetID.MediaAsset.AspectRatio.ToAspectRatio());

                assetAspectRatio = iWidth * sizePAR.Width / (iHeight * sizePAR.Height);
                // A 90 or 270 degree rotation swaps width and height, and the ratio is inverted
                // below.
                isRotated = ((VideoItem)model).Rotation == 90 || ((VideoItem)model).Rotation == 270;
            }
            else if (model is ImageItem)
            {
                // If still image is a nv art, not show blake bars in preview monitor. 
                if (model.AssetType == AssetType.NVArt)
                {
                    return false;
                }

                // Still images use their plain pixel ratio, with no pixel aspect correction.
                assetAspectRatio = (double)model.AssetID.MediaAsset.Resolution.Width / (double)model.AssetID.MediaAsset.Resolution.Height;
                isRotated = ((ImageItem)model).Orientation == 90 || ((ImageItem)model).Orientation == 270;
            }
            else
            {
                return false;
            }

            if (isRotated)
            {
                // Inverting turns, for example, 1.778 (16:9) into 0.5625 for a rotated asset.
                assetAspectRatio = 1 / assetAspectRatio;
            }

            // Returns true only for a positive ratio narrower than the project's. With a 16:9
            // project (≈1.778), a 4:3 asset (1.333) qualifies, but a 16:9 or wider asset does not.
            if ((assetAspectRatio <= 0) || (assetAspectRatio >= EditingViewSolution.Current.Setting.AspectRatio.DoubleValue))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compare the aspect ratio to project settings.
        /// </summary>
        /// <param name="model">New source item</param>
        /// <returns></returns>
        public static bool CanSetToScaleAndFit(VisualItem model)
        {
            // The project is classified as portrait or not; the asset ratio below is then checked
            // against that orientation.
            var screenAspectRatio = TimelineSettingHelper.CheckWideScreen(EditingViewSolution.Current.Setting);
            bool isRotated = false;
            // The ratio is computed the same way as in CanRidBlackBars, but NVArt images are not
            // excluded here.
            double assetAspectRatio = -1;
            if (model is VideoItem)
            {
                int iWidth = model.AssetID.MediaAsset.Resolution.Width;
                int iHeight = model.AssetID.MediaAsset.Resolution.Height;

                Size sizePAR = TimelineViewModel.GetPixelAspectRatio(iWidth, iHeight, model.AssetID.MediaAsset.AspectRatio.ToAspectRatio());

                assetAspectRatio = iWidth * sizePAR.Width / (iHeight * sizePAR.Height);
                isRotated = ((VideoItem)model).Rotation == 90 || ((VideoItem)model).Rotation == 270;
            }
            else if (model is ImageItem)
            {
                assetAspectRatio = (double)model.AssetID.MediaAsset.Resolution.Width / (double)model.AssetID.MediaAsset.Resolution.Height;
                isRotated = ((ImageItem)model).Orientation == 90 || ((ImageItem)model).Orientation == 270;
            }
            else
            {
                return false;
            }

            if (isRotated)
            {
                assetAspectRatio = 1 / assetAspectRatio;
            }

            // An orientation mismatch shows a warning and returns false. In a portrait project an
            // asset of 1.778 is rejected, and in a wide or standard project one of 0.5625 is; a
            // square asset of 1.0 passes both.
            if ((screenAspectRatio == ScreenViewType.PORTARIT && assetAspectRatio > 1)
                || (screenAspectRatio != ScreenViewType.PORTARIT && assetAspectRatio < 1))
            {
                MessageBox.Show(new StackPanel()
                {
                    Children =
                    {
                        new TextBlock()
                        {
                           Text = Strings.ScaleToFitWarning,
                           TextWrapping = TextWrapping.Wrap
                        }
                    }
                }, Strings.EditingUIDialogSelleVan, MessageBoxButtons.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Set a timeline package item to full scale.
        /// </summary>
        /// <param name="model">New source item</param>
        public static void SetToScaleAndFit(VisualItem model)
        {
            if (model is SourceItem)
            {
                // Local copies of the project resolution and aspect ratio are replaced below with
                // the canonical values for the view type. Only these locals are reassigned; the
                // project setting itself is not.
                VMDResolution currentVMDReso = EditingViewSolution.Current.Setting.Resolution;
                VMDAspectRatio currentVMDAspect = EditingViewSolution.Current.Setting.AspectRatio;
                ScreenViewType viewType = TimelineSettingHelper.CheckWideScreen(EditingViewSolution.Current.Setting);   
                if (viewType == ScreenViewType.PORTARIT)
                {
                    if (!currentVMDAspect.Is9x16)
                    {
                        currentVMDAspect = VMDAspectRatio.From9x16();
                    }

                    if (!currentVMDReso.IsPortraitVideo)
                    {
                        // A portrait project whose resolution is not already portrait is treated
                        // as 1080×1920.
                        currentVMDReso = VMDResolution.FromInt(1080, 1920);
                    }
                }
                else if (viewType == ScreenViewType.WIDE)
                {
                    if (!currentVMDAspect.Is16x9)
                    {
                        currentVMDAspect = VMDAspectRatio.From16x9();
                        // Width is derived from the height with integer arithmetic. A height of
                        // 1080 gives 1920, while 1000 gives 16000 ÷ 9 = 1777 after truncation.
                        currentVMDReso = VMDResolution.FromInt(currentVMDReso.Height * 16 / 9, currentVMDReso.Height);
                    }
                }
                else if (viewType == ScreenViewType.STANDARD)
                {
                    if (!currentVMDAspect.Is4x3)
                    {
                        currentVMDAspect = VMDAspectRatio.From4x3();
                        // For 4:3, a height of 1080 gives a width of 1440.
                        currentVMDReso = VMDResolution.FromInt(currentVMDReso.Height * 4 / 3, currentVMDReso.Height);
                    }
                }

                // The scale is computed against the adjusted target resolution and aspect ratio,
                // then applied to the source item.
                double calValue = PiPHelper.GetCalcScaleAndFitValues(model, currentVMDReso, currentVMDAspect);
                PiPHelper.SetCalcScaleAndFitValues(model as SourceItem, calValue);
            }
        }

        /// <summary>
        /// Rid a source item's all black bars.
        /// </summary>
        /// <param name="model">New source item</param>
        public static void RidBlackBars(VisualItem model, bool addToHistory = true)
        {
            // The pillar-box filler effect is built from its effect asset. Nothing happens if the
            // asset, the created item or the model's type does not fit.
            EffectAsset effectAsset = PiPHelper.GetPillarBoxEffectAsset();
            VisualItem blackBarItem = null;

            if (effectAsset != null && effectAsset.AssetID != null)
            {
                blackBarItem = TimelineHelper.CreateVisualItemFromAssetID(effectAsset.AssetID);

                if (blackBarItem != null && blackBarItem is EffectItem && model is SourceItem)
                {
                    (blackBarItem as EffectItem).Name = Strings.EditingUIRidBlackBars;
                    (blackBarItem as EffectItem).UndoHistory = model.UndoHistory;

                    // The fixed indices 0 to 5 are written only when more than five properties
                    // exist, and each one only when its type matches. Otherwise the effect keeps
                    // its defaults.
                    if ((blackBarItem as EffectItem).EffectProperty != null && (blackBarItem as EffectItem).EffectProperty.Properties.Count > 5)
                    {
                        // direction
                        if ((blackBarItem as EffectItem).EffectProperty.Properties[0] is FXPropertyEnum)
                        {
                            ((FXPropertyEnum)(blackBarItem as EffectItem).EffectProperty.Properties[0]).Value = 0;
                        }

                        // color
                        if ((blackBarItem as EffectItem).EffectProperty.Properties[1] is FXPropertyColor)
                        {
                            ((FXPropertyColor)(blackBarItem as EffectItem).EffectProperty.Properties[1]).Value = ((FXPropertyColor)(blackBarItem as EffectItem).EffectProperty.Properties[1]).DefaultValue;
                        }

                        // The center and side scales both take one value computed from the
                        // project's own resolution and aspect ratio, not from the canonical values
                        // SetToScaleAndFit uses.
                        double scaleValue = PiPHelper.GetCalcScaleAndFitValues(model, EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);
                        // Center Scale(%)
                        if ((blackBarItem as EffectItem).EffectProperty.Properties[2] is FXPropertyDouble)
                        {
                            ((FXPropertyDouble)(blackBarItem as EffectItem).EffectProperty.Properties[2]).Value = scaleValue;
                        }

                        // Side Scale(%)
                        if ((blackBarItem as EffectItem).EffectProperty.Properties[3] is FXPropertyDouble)
                        {
                            ((FXPropertyDouble)(blackBarItem as EffectItem).EffectProperty.Properties[3]).Value = scaleValue;
                        }

                        // Left/Right Border (Pixels)
                        if ((blackBarItem as EffectItem).EffectProperty.Properties[4] is FXPropertyLong)
                        {
                            ((FXPropertyLong)(blackBarItem as EffectItem).EffectProperty.Properties[4]).Value = 60;
                        }

                        // Top/Bottom Border (Pixels)
                        if ((blackBarItem as EffectItem).EffectProperty.Properties[5] is FXPropertyLong)
                        {
                            ((FXPropertyLong)(blackBarItem as EffectItem).EffectProperty.Properties[5]).Value = 60;
                        }
                    }

                    // With addToHistory false, no undo step is opened or committed and the
                    // property panel is not refreshed, so a caller can group this change into its
                    // own transaction.
                    if (addToHistory)
                    {
                        EditingViewSolution.Current.History.Start("RidBlackBars", (Action)EditingViewSolution.OnTimelineChanged);
                    }

                    (model as SourceItem).PrepareForBlackBarRemoval(EditingViewSolution.Current.Setting);

                    (model as SourceItem).AddCustomEffect(blackBarItem as EffectItem);

                    // The property panel is refreshed inside the same transaction that added the
                    // effect.
                    if (EditingViewSolution.EditViewModel.PropertyViewModel != null & addToHistory)
                    {
                        EditingViewSolution.EditViewModel.PropertyViewModel.UpdatePropertiesForRidBlackBars(true, true);
                    }

                    if (addToHistory)
                    {
                        EditingViewSolution.Current.History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Rid a source item's black bars by composing it onto a background on the timeline.
        /// </summary>
        /// <param name="model">New source item</param>
        public static void RidBlackBars_temp(VisualItem model)
        {
            // Picks the insertion target exactly as DisplayPipWizard does, but without a dialog in
            // between.
            EasyModeVideoItemViewModel emptyItem = null;
            bool isFirstMtItem = false;
            if (EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                EasyModeViewModel easyModeVm = EditingViewSolution.EditViewModel.CurrentEasyModel;
                if (easyModeVm != null)
                {
                    bool isMovieTheme = false;
                    foreach (TreeViewItemViewModel trackItem in easyModeVm.VideoTrack.Children)
                    {
                        EasyModeVideoItemViewModel easyModeVideoTrackItem = trackItem as EasyModeVideoItemViewModel;
                        if (easyModeVideoTrackItem != null)
                        {
                            isMovieTheme = easyModeVideoTrackItem.IsMovieTheme;
                            if (isMovieTheme)
                            {
                                break;
                            }
                        }
                    }

                    emptyItem = easyModeVm.VideoTrack.GetItemByTime(easyModeVm.CurrentTime);
                    if (emptyItem != null)
                    {
                        if (emptyItem.IsMovieTheme)
                        {
                            if (emptyItem.StartTime == 0)
                            {
                                emptyItem.IsBehindInsertLineVisible = true;
                                emptyItem.IsFrontInsertLineVisible = false;
                            }
                            else
                            {
                                emptyItem = easyModeVm.VideoTrack.Children[easyModeVm.VideoTrack.Children.Count - 2] as EasyModeVideoItemViewModel;
                                emptyItem.IsBehindInsertLineVisible = false;
                                emptyItem.IsFrontInsertLineVisible = true;
                            }
                        }
                        else
                        {
                            if (easyModeVm.CurrentTime == 0)
                            {
                                isFirstMtItem = true;
                                emptyItem.IsBehindInsertLineVisible = false;
                                emptyItem.IsFrontInsertLineVisible = true;
                            }
                            else
                            {
                                emptyItem.IsBehindInsertLineVisible = true;
                                emptyItem.IsFrontInsertLineVisible = false;
                            }
                        }
                    }
                    else
                    {
                        if (isMovieTheme)
                        {
                            emptyItem = easyModeVm.VideoTrack.Children[easyModeVm.VideoTrack.Children.Count - 2] as EasyModeVideoItemViewModel;
                        }
                        else
                        {
                            emptyItem = easyModeVm.VideoTrack.Children.Last() as EasyModeVideoItemViewModel;
                        }

                        emptyItem.IsBehindInsertLineVisible = false;
                        emptyItem.IsFrontInsertLineVisible = true;
                    }
                }
            }
            else
            {
                // Timeline mode reads the current timeline's items directly, without a null check.
                List<VisualItemViewModel> itemViewModels = EditingViewSolution.EditViewModel.CurrentTimeline.GetAllItems();
                List<VisualItemViewModel> pipObjs = new List<VisualItemViewModel>();

                foreach (VisualItemViewModel viewModel in itemViewModels)
                {
                    if (viewModel.GroupType == ItemGroupType.PiP || viewModel.DataModel is CompositeItem)
                    {
                        pipObjs.Add(viewModel);
                    }
                }

                if (pipObjs.Count > 0)
                {
                    // The overlap test uses the item's own start rather than the timeline
                    // position, with the same strict bounds as in DisplayPipWizard.
                    long currentTimeTemp = model.StartTime;

                    if (pipObjs.Count(i => currentTimeTemp > i.StartTime && currentTimeTemp < i.StartTime + i.Duration) > 0)
                    {
                        MessageBox.Show(new TextBlock() { Text = Strings.EditingUIUnableInsertPiPObjects, TextWrapping = System.Windows.TextWrapping.Wrap }, null, MessageBoxButtons.Close, MessageBoxImage.Exclamation);

                        return;
                    }
                }
            }

            // With no dialog to wait for, the insert-line markers are cleared straight away.
            if (emptyItem != null)
            {
                emptyItem.IsFrontInsertLineVisible = false;
                emptyItem.IsBehindInsertLineVisible = false;
            }

            // The same license limit as in the wizard applies, again only outside easy mode.
            if (!EditingViewSolution.EditViewModel.IsEasyModeView && LicenseHelper.GetLimitationValue(LicenseLimitationId.PipVisualObjectCount) <= 0) return;

            var timeline = EditingViewSolution.Current.Movie as Timeline;
            // The background image file is chosen by the project's wide-screen flag.
            bool bIsWideScreen = EditingViewSolution.Current.Setting.AspectRatio.IsWildScreen;

            // The initial start is 0 in easy mode and the item's own start in timeline mode, used
            // for building the items.
            long startTime = emptyItem != null ? 0 : model.StartTime;

            string backgroundPath = Path.Combine(EllemexSolution.Instance.BasicBackgroundImageInstallationPath,
                bIsWideScreen ? "Background-032_W.png" : "Background-032_S.png");

            // Get motion blur effect
            EffectAsset motionBlurAsset = PiPHelper.GetMotionBlurEffectAsset();
            // Stays null when the motion blur asset is unavailable; it is passed to
            // GetRidBlackBarsItems either way.
            VisualItem motionBlurItem = null;
            if (motionBlurAsset != null && motionBlurAsset.AssetID != null)
            {
                motionBlurItem = TimelineHelper.CreateVisualItemFromAssetID(motionBlurAsset.AssetID);
            }

            // A null result leaves the timeline unchanged.
            IDictionary<int, IList<VisualItem>> itemList = PiPHelper.GetRidBlackBarsItems(model, backgroundPath, startTime, timeline, motionBlurItem, EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);

            if (itemList != null)
            {
                // The text item tied to the model is captured before deletion and gets the
                // timeline's undo history. It is reinserted after the new items are applied.
                TextItem textItem = PiPHelper.GetTextItemFromTimeline(timeline, model);

                if (textItem != null)
                {
                    textItem.UndoHistory = timeline.UndoHistory;
                }

                // Deletion, application and text reinsertion all fall inside one undo step named
                // "RidBlackBars".
                EditingViewSolution.Current.History.Start("RidBlackBars", (Action)EditingViewSolution.OnTimelineChanged);

                PiPHelper.DeleteTextItemFromEasyModeTimeline(timeline, model);
                // Removes whatever is currently selected in the active view.
                DeleteSelectedItems();

                if (emptyItem == null && EditingViewSolution.EditViewModel.CurrentTimeline != null)
                {
                    EditingViewSolution.EditViewModel.CurrentTimeline.ClearAllSelectors();
                    EditingViewSolution.EditViewModel.CurrentTimeline.TimelineEventHelper?.FocusTimeline();
                }
                else if (emptyItem != null && EditingViewSolution.EditViewModel.CurrentEasyModel != null)
                {
                    EditingViewSolution.EditViewModel.CurrentEasyModel.ClearAllSelectors();
                    EditingViewSolution.EditViewModel.CurrentEasyModel.EasyModeEventHelper?.FocusEasyMode();
                }

                if (isFirstMtItem)
                {
                    startTime = 0;
                }
                else
                {
                    // Both branches of the inner conditional give emptyItem.StartTime, so in easy
                    // mode the start is the target item's own start. Unlike the wizard, it does
                    // not move to the end of a non-empty item.
                    startTime = emptyItem != null ? emptyItem is EasyModeEmptyVideoItemViewModel ? emptyItem.StartTime : emptyItem.StartTime : model.StartTime;
                }

                // Easy mode uses CanEnableGap; the timeline uses OverrideAndEnableGap. The model's
                // duration, name and label are passed through to the applied items.
                PiPHelper.ApplyPiPToTimeline(EditingViewSolution.Current.Movie as Timeline, itemList, string.Empty,
                    backgroundPath, model.Duration, startTime, EditingViewSolution.EditViewModel.IsEasyModeView ? TrackOperateMode.CanEnableGap : TrackOperateMode.OverrideAndEnableGap, model.Name, true, ((SourceItem)model).Label);

                // The captured text item is reinserted inside the open transaction, so undo
                // restores the whole operation at once.
                if (textItem != null)
                {
                    PiPHelper.InsertTextItemToTimeline(timeline, textItem);
                }

                EditingViewSolution.Current.History.Commit();

                // As in the wizard, easy mode scrolls to the cursor and seeks to the insertion
                // start.
                if (EditingViewSolution.EditViewModel.IsEasyModeView)
                {
                    EditingViewSolution.EditViewModel.CurrentEasyModel.ScrollKeepTimeCursorVisible();
                    EditingViewSolution.EditViewModel.CurrentEasyModel.SeekToPosition(startTime);
                }
            }
        }

        /// <summary>
        /// Deletes the current selection through each item's RemoveItSelf using NormalDel, in easy
        /// mode or on the timeline.
        /// </summary>
        private static void DeleteSelectedItems()
        {
            if (EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                // Easy mode copies the selection into a new list so the loop enumerates a
                // snapshot, and sorts it by start time before deleting.
                List<EasyModeVisualItemViewModel> selectedItems = new List<EasyModeVisualItemViewModel>(EditingViewSolution.EditViewModel.CurrentEasyModel.SelectedItems);
                selectedItems.Sort(EasyModeViewModel.CompareByStartTime);

                // Delete every element of selectedItems one by one.
                foreach (EasyModeVisualItemViewModel item in selectedItems)
                {
                    item.RemoveItSelf(TrackOperateMode.NormalDel);
                }
            }
            else
            {
                // Timeline mode removes the last selected item repeatedly until the selection is
                // empty. The loop ends only if RemoveItSelf takes the item out of SelectItems.
                while (EditingViewSolution.EditViewModel.CurrentTimeline.SelectItems.Count > 0)
                {
                    TimelineViewModel editViewModel = EditingViewSolution.EditViewModel.CurrentTimeline;

                    // Delete every element of selectedItems one by one.
                    SourceItemViewModel srcItemViewModel = editViewModel.SelectItems[editViewModel.SelectItems.Count - 1] as SourceItemViewModel;
                    // If the item's linked partner is locked, the link is cleared in both
                    // directions before the item is removed.
                    if (srcItemViewModel != null && srcItemViewModel.LinkedItem != null
                        && srcItemViewModel.LinkedItem.IsLocked)
                    {
                        srcItemViewModel.LinkedItem.LinkedItem = null;
                        srcItemViewModel.LinkedItem = null;
                    }
                    editViewModel.SelectItems[editViewModel.SelectItems.Count - 1].RemoveItSelf(TrackOperateMode.NormalDel);
                }
            }
        }
    }
}
