/*
 * Switches the current title between easy and expert editing. Each direction first stops if the
 * item is already in the target mode, and then makes sure the title has a movie for that mode. It
 * then decides how to carry media, settings and theme options across, asking the user when both
 * sides may hold work. On success it selects a guide page and calls DoSwitch, which flips the
 * title's ActiveMode, records the last project mode and publishes the switch and undo/redo events.
 * Whether a movie counts as empty or edited is decided by IsNewMovie and IsMovieChanged, and a
 * false return means DoSwitch did not run.
 */
using System;
using System.Windows;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Editing.Interface;
using SelleVan.Movie;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// This class contains the helper methods about editing view switching.
    /// </summary>
    public static class EditingViewSwitcher
    {
        /// <summary>
        /// Switches current editing view to the corresponding mode.
        /// </summary>
        /// <param name="isEasyMode">Whether is switching to easy mode, otherwise is expert mode.</param>
        /// <returns>Whether current editing view is succeeded to switch.</returns>
        public static bool SwitchEditingMode(bool isEasyMode)
        {
            // False covers both already being in the requested mode and the user declining the
            // prompt or cancelling the dialog.
            return isEasyMode ? SwitchToEasyMode() : SwitchToAdvMode();
        }

        private static bool SwitchToEasyMode()
        {
            //Already in easy movie, return.
            if (EditingViewSolution.CurrentMovieMode == MovieMode.Easy)
            {
                return false;
            }

            // Makes sure the title has an easy movie before CurrenLink is read; CurrenLink still
            // resolves through the old ActiveMode, because DoSwitch has not run yet.
            EditingSolution.Manager.CreateEasyMovie(EditingSolution.Manager.CurrentTitle);

            // timeline is the item being left and linkedTimeline is the movie being entered; both
            // casts must succeed, since IsNewMovie and the property reads below use them.
            var timeline = EditingViewSolution.Current.Movie as Timeline;            
            var linkedTimeline = EditingViewSolution.CurrenLink.Movie as Timeline;
            // The user is asked only if the current movie has content or history and differs from
            // the linked one by undo/redo history or by setting; declining returns false before
            // any setting or asset is copied.
            if (!IsNewMovie(timeline) 
                && IsMovieChanged(EditingViewSolution.Current, EditingViewSolution.CurrenLink))
            {
                if (!ContinueQueryHelper.GetQueryResult(QueryType.AdvModeToExpressMode))
                {
                    return false;
                }

                //We need to replace the portrait setting in expert view
                if (EditingViewSolution.Current.Setting.Resolution.IsPortraitVideo)
                {
                    // Only a portrait setting is pushed to the linked item; a landscape setting
                    // leaves the linked item's setting as it was.
                    EditingSolution.Manager.SetEditItemSetting(EditingViewSolution.CurrenLink, EditingViewSolution.Current.Setting);
                }
            }
            // Media assets are copied only into an untouched linked movie, so an easy movie that
            // already has content or history gets no copy.
            if (IsNewMovie(linkedTimeline))
            {
                EditingViewSolution.CurrenLink.Library.CopyMediaAssets(EditingViewSolution.Current.Library);
            }

            //Initial Easy movie as guidline of NET-4662
            EditingSolution.Configuration.MovieWizard.IsThemeMusicEnabled = linkedTimeline.AppliedMovieThemeMusicEnabled;
            EditingSolution.Configuration.MovieWizard.IsPanZoomEnabled = linkedTimeline.AppliedMovieThemePanZoomEnabled;
            EditingSolution.Configuration.MovieWizard.ApplySceneDetection = linkedTimeline.AppliedSceneDetection;
            EditingSolution.Configuration.MovieWizard.MusicBalance = linkedTimeline.AppliedMovieThemeMusicBalance;
            EditingSolution.ConfigurationThemeGuid = linkedTimeline.AppliedMovieThemeID;
            // Wizard options are taken from the easy movie being entered and saved before DoSwitch
            // publishes the switch event.
            EditingSolution.Configuration.Save();

            //Do switch here
            DoSwitch();
            
            // The guide opens with zero step counts and empty bookmarks; portrait projects use one
            // page option for both switch directions.
            int nSteps = 0;
            string strBookmark = "";
            if (TimelineSettingHelper.IsPortraitVideoProject)
            {
                EllemexGuideHelper.Instance.Select(GuideThisPageFeature.EditingModePage, GuideThisPageOption.SwitchMode_Portrait, nSteps, nSteps, GuideThisPageOption.SwitchMode_Portrait, nSteps, strBookmark, strBookmark);
            }
            else
            {
                EllemexGuideHelper.Instance.Select(GuideThisPageFeature.EditingModePage, GuideThisPageOption.SwitchToEasyMode_Landscape, nSteps, nSteps, GuideThisPageOption.SwitchToEasyMode_Landscape, nSteps, strBookmark, strBookmark);
            }
            return true;
        }

        private static bool SwitchToAdvMode()
        {
            //Already in advacned movie.
            if (EditingViewSolution.CurrentMovieMode == MovieMode.Expert)
            {
                return false;
            }
            int nSteps = 0;
            string strBookmark = "";

            // Makes sure the title has an expert movie; CurrenLink still resolves through the old
            // ActiveMode at this point.
            EditingSolution.Manager.CreateAdvMovie(EditingSolution.Manager.CurrentTitle);

            var timeline = EditingViewSolution.Current.Movie as Timeline;            
            var linkedTimeline = EditingViewSolution.CurrenLink.Movie as Timeline;

            // There are three cases. An untouched expert movie is rebuilt from the easy one
            // without asking. When both movies have content, the user chooses in a dialog. When
            // only the expert movie has content, it is entered as it is, with no configuration
            // change.
            if (IsNewMovie(linkedTimeline))
            {
                EditingSolution.Configuration.MovieWizard.IsThemeMusicEnabled = timeline.AppliedMovieThemeMusicEnabled;
                EditingSolution.Configuration.MovieWizard.IsPanZoomEnabled = timeline.AppliedMovieThemePanZoomEnabled;
                EditingSolution.Configuration.MovieWizard.ApplySceneDetection = timeline.AppliedSceneDetection;
                EditingSolution.Configuration.MovieWizard.MusicBalance = timeline.AppliedMovieThemeMusicBalance;
                EditingSolution.ConfigurationThemeGuid = timeline.AppliedMovieThemeID;
                EditingSolution.Configuration.Save();
                //Clear history
                linkedTimeline.Clear();

                //We need to replace the portrait setting in expert view
                EditingSolution.Manager.SetEditItemSetting(EditingViewSolution.CurrenLink, EditingViewSolution.Current.Setting);

                EditingViewSolution.CurrenLink.Library.CopyMediaAssets(EditingViewSolution.Current.Library);

                // By the time of conversion, the expert item already holds the easy item's setting
                // and media assets and its timeline has been cleared.
                TimelineHelper.ExpressToAdvancedTimeline(timeline, linkedTimeline);
            }
            else if (!IsNewMovie(timeline))
            {
                // Modeless dialogs are asked to close before the modal project selector opens.
                AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);
                var dialog = new ProjectSelectorDialog();
                var result = dialog.ShowDialog();
                // Only an explicit true from the nullable dialog result goes on; false or null
                // returns false without switching.
                if (result.HasValue && result.Value)
                {
                    // Choosing not to reopen the former project clears the expert movie and
                    // rebuilds it from the easy one, as in the untouched case. Reopening keeps the
                    // expert movie and only loads its theme options into the wizard configuration.
                    if (!dialog.IsOpenFormerProject)
                    {
                        EditingSolution.Configuration.MovieWizard.IsThemeMusicEnabled = timeline.AppliedMovieThemeMusicEnabled;
                        EditingSolution.Configuration.MovieWizard.IsPanZoomEnabled = timeline.AppliedMovieThemePanZoomEnabled;
                        EditingSolution.Configuration.MovieWizard.ApplySceneDetection = timeline.AppliedSceneDetection;
                        EditingSolution.Configuration.MovieWizard.MusicBalance = timeline.AppliedMovieThemeMusicBalance;
                        EditingSolution.ConfigurationThemeGuid = timeline.AppliedMovieThemeID;
                        EditingSolution.Configuration.Save();
                        //Clear history
                        linkedTimeline.Clear();

                        //We need to replace the portrait setting in expert view
                        EditingSolution.Manager.SetEditItemSetting(EditingViewSolution.CurrenLink, EditingViewSolution.Current.Setting);

                        EditingViewSolution.CurrenLink.Library.CopyMediaAssets(EditingViewSolution.Current.Library);

                        TimelineHelper.ExpressToAdvancedTimeline(timeline, linkedTimeline);
                    }
                    else
                    {
                        EditingSolution.Configuration.MovieWizard.IsThemeMusicEnabled = linkedTimeline.AppliedMovieThemeMusicEnabled;
                        EditingSolution.Configuration.MovieWizard.IsPanZoomEnabled = linkedTimeline.AppliedMovieThemePanZoomEnabled;
                        EditingSolution.Configuration.MovieWizard.ApplySceneDetection = linkedTimeline.AppliedSceneDetection;
                        EditingSolution.Configuration.MovieWizard.MusicBalance = linkedTimeline.AppliedMovieThemeMusicBalance;
                        EditingSolution.ConfigurationThemeGuid = linkedTimeline.AppliedMovieThemeID;
                        EditingSolution.Configuration.Save();
                    }
                }
                else
                {
                    return false;
                }
            }

            // Here the guide is selected before DoSwitch, which is the reverse of the easy-mode
            // order.
            if (TimelineSettingHelper.IsPortraitVideoProject)
            {
                EllemexGuideHelper.Instance.Select(GuideThisPageFeature.EditingModePage, GuideThisPageOption.SwitchMode_Portrait, nSteps, nSteps, GuideThisPageOption.SwitchMode_Portrait, nSteps, strBookmark, strBookmark);
            }
            else
            {
                EllemexGuideHelper.Instance.Select(GuideThisPageFeature.EditingModePage, GuideThisPageOption.SwitchToExpertMode_Landscape, nSteps, nSteps, GuideThisPageOption.SwitchToExpertMode_Landscape, nSteps, strBookmark, strBookmark);
            }

            //Do switch here
            DoSwitch();

            return true;
        }

        private static void DoSwitch()
        {
            // The new ActiveMode is the opposite of the current item's mode, and LastProjectMode
            // is set to match it.
            if (EditingViewSolution.CurrentMovieMode == MovieMode.Expert)
            {
                EditingSolution.Manager.CurrentTitle.ActiveMode = MovieMode.Easy;
                EditingSolution.Configuration.Timeline.LastProjectMode = ProjectMode.BasicMode;
            }
            else
            {
                EditingSolution.Manager.CurrentTitle.ActiveMode = MovieMode.Expert;
                EditingSolution.Configuration.Timeline.LastProjectMode = ProjectMode.Advance;
            }

            EditingSolution.GetEvent<EditingSwitchViewModeEvent>().Publish(EventArgs.Empty);
            // After the switch event is published, the movie of Current is marked modified only if
            // it has content or history, so entering an untouched movie does not flag it.
            if (!IsNewMovie(EditingViewSolution.Current.Movie as Timeline))
            {
                (EditingViewSolution.Current.Movie as Timeline).IsModified = true;
            }

            EditingSolution.GetEvent<UndoRedoChangedEvent>().Publish(EventArgs.Empty);
            EditingViewSolution.Current.Library.SyncFavorites();

            NVTrace.TraceOutput("Active Mode: {0}", EditingViewSolution.CurrentMovieMode.ToString());
            NVTrace.TraceOutput("Movie Setting: {0}", EditingViewSolution.Current.Setting.ToString());
        }

        private static bool IsNewMovie(Timeline t)
        {
            // A movie counts as new only with zero duration and no undo or redo history; t must be
            // non-null.
            return t.Duration == 0 && !t.UndoHistory.CanRedo && !t.UndoHistory.CanUndo;
        }

        private static bool IsMovieChanged(IEditItem movie, IEditItem linked)
        {
            // Any undo or redo history on the current item, or a setting that differs from the
            // linked item's setting, counts as a change.
            return movie.History.CanRedo || movie.History.CanUndo || !movie.Setting.IsSame(linked.Setting);
        }
    }
}
