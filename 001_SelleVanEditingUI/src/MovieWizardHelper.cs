/*
 * Starts the movie theme flow for the current timeline. Both entry points first close modeless
 * dialogs, reject timelines without usable video, and build a MovieWizardViewModel seeded with any
 * theme already applied. DiaplayMovieWizard lets the user pick a theme in MovieWizardDlg, while
 * ApplyMovieWizard4OneClickVideoStory selects one by id. The chosen template's folder then goes to
 * MovieWizardAdder, whose Apply blocks until the theme is applied or cancelled, and SendGA sends
 * analytics events. The view model is disposed on every exit.
 */
using System;
using System.Text;
using System.Windows;
using SelleVan.Common;
using SelleVan.Editing;
using System.IO;
using SelleVan.AssetsManager;
using System.Windows.Media;
using System.Windows.Threading;
using System.Drawing;
using System.Windows.Forms;
using SelleVan.NVResources;
using SelleVan.Assets;
using SelleVan.Movie.Interface;
using Ellemex.License;

namespace SelleVan.EditingUI
{
    public class MovieWizardHelper
    {
        #region Public Static Methods

        /// <summary>
        /// Ratio4to3 gives 1.333 and Ratio16to9 gives 1.778; any other value uses the custom size,
        /// so 1080 by 1920 gives 0.5625. The division is done in double, so a zero height yields
        /// infinity or NaN instead of throwing.
        /// </summary>
        public static double ConvertAspectRatioToDouble(AspectRatio ratio, System.Drawing.Size custom)
        {
            switch (ratio)
            {
                case AspectRatio.Ratio4to3:
                    return 4.0 / 3.0;
                case AspectRatio.Ratio16to9:
                    return 16.0 / 9.0;
                default:
                    return (double)custom.Width / custom.Height;
            }
        }

        public static void DiaplayMovieWizard(bool showDlg = true)
        {
            AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);

            Timeline timeline = EditingViewSolution.Current.Movie as Timeline;

            // The returned track index is compared against ThemeLayerType values, which also mark
            // layouts that cannot take a theme; a null timeline maps to NoScene.
            int layerIndex = timeline == null ? (int)ThemeLayerType.NoScene : timeline.GetFirstNonEmptyVideoTrackIndex();

            // The method returns silently when there is no timeline, the duration is zero or
            // negative, or there is no scene.
            if (timeline == null || timeline.Duration <= 0 || layerIndex == (int)ThemeLayerType.NoScene)
            {
                return;
            }

            // These layouts are refused with an information box rather than silently.
            if (layerIndex == (int)ThemeLayerType.TextOrGraphics
                || layerIndex == (int)ThemeLayerType.MessyBlank)
            {
                DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(Strings.EditingUICannotApplyTheme, Strings.EditingUIDialogSelleVan, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            MovieWizardViewModel movieWizardVM = null;

            try
            {
                //get intro and outro text
                if (timeline.HasMovieThemeItem)
                {
                    // A timeline that already has a theme reopens the wizard on that theme, with
                    // its current intro and outro text.
                    movieWizardVM = new MovieWizardViewModel(timeline, timeline.AppliedMovieThemeID, timeline.GetIntroText(), timeline.GetOutroText());
                }
                else
                {
                    movieWizardVM = new MovieWizardViewModel(timeline, null, null);
                }

                // Returns true when showDlg is false, so the caller applies the view model's
                // current theme without asking. Otherwise it returns whether the dialog ended with
                // DialogResult true.
                bool RealMethod()
                {
                    bool result = true;
                    if (showDlg)
                    {
                        MovieWizardDlg dialog = new MovieWizardDlg();
                        dialog.DataContext = movieWizardVM;

                        if (movieWizardVM.CurrentThemeViewModel != null)
                        {
                            // A bonus theme selects the first tab only when bonus themes are
                            // visible.
                            if (movieWizardVM.CurrentThemeViewModel.IsBonus && movieWizardVM.IsBonusThemesVisible)
                            {
                                dialog.MovieWizardTabControl.SelectedIndex = 0;
                            }
                        }

                        // Queued at Background priority so it runs once the ShowDialog call below
                        // is pumping messages, after the dialog window exists.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                            new Action(() =>
                            {
                                // Walks the windows under the desktop and brings forward the first
                                // standard Win32 dialog window ("#32770") whose parent is the main
                                // window; returning false stops the walk at that match.
                                NativeMethods.EnumChildWindows(IntPtr.Zero, (IntPtr handle, string s) =>
                                {
                                    System.Text.StringBuilder ClassName = new StringBuilder(100);
                                    NativeMethods.GetClassName(handle, ClassName, 100);
                                    if (ClassName.ToString() == "#32770")
                                    {
                                        if (NativeMethods.GetParent(handle).ToInt32() == AppSolution.MainWindowHandle.ToInt32())
                                        {
                                            NativeMethods.SwitchToThisWindow(handle, true);
                                            return false;
                                        }
                                    }
                                    return true;
                                }, null);

                                // When AppSolution.cmdType is MovieWizard_OK, OK is pressed in
                                // code, so the CanUse check still applies.
                                if (AppSolution.cmdType == CmdType.MovieWizard_OK)
                                {
                                    dialog.OKButton_Click(null, null);

                                }
                            }));

                        var ret = dialog.ShowDialog();
                        result = ret.HasValue && ret.Value;
                    }
                    return result;
                }

                if (RealMethod())
                {
                    // In clip mode the theme is applied only if the photo-movie license limit is
                    // above 0. Otherwise nothing is applied, but the view model is still disposed.
                    if (timeline.MovieMode == MovieMode.ClipMode && LicenseHelper.GetLimitationValue(LicenseLimitationId.PhotoMovieSupported, false, true) <= 0)
                    {
                        return;
                    }
                    else
                    {
                        movieWizardVM.SaveDefaultOptions();
                        if (movieWizardVM.CurrentThemeViewModel != null)
                        {
                            // The adder needs the folder that holds the template file. If that
                            // folder is missing, nothing is applied, but the finished event below
                            // is still published.
                            FileInfo info = new FileInfo(movieWizardVM.CurrentThemeViewModel.TemplateFile);
                            DirectoryInfo dir = info.Directory;
                            if (dir.Exists)
                            {
                                SendGA(movieWizardVM);

                                // showDlg also serves as useHistory, so the path without a dialog
                                // applies the theme without opening an undo unit and flushes the
                                // history instead.
                                MovieWizardAdder movieWizardAdder = new MovieWizardAdder(timeline, movieWizardVM.TemplateViewModel.Model, dir, movieWizardVM.TemplateViewModel.ApplySceneDetection, showDlg);
                                movieWizardAdder.Apply();
                            }
                            AppSolution.GetEvent<ApplyThemeFinishedEvent>().Publish(EventArgs.Empty);
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit from the try block, including the early returns above.
                if (movieWizardVM != null)
                {
                    movieWizardVM.Dispose();
                }
            }
        }

        /// <summary>
        /// Sends a Level 2 event and a Level 3 event per applied theme, and the Level 3 event names
        /// the theme. The checks run in order: bonus first, then a portrait project resolution,
        /// then package affiliation. So a LifeThemes theme in a portrait project is reported as
        /// vertical, and an affiliation that matches none of the five listed products sends
        /// nothing.
        /// </summary>
        private static void SendGA(MovieWizardViewModel movieWizardVM)
        {
            if (movieWizardVM != null && movieWizardVM.CurrentThemeViewModel != null)
            {
                if (movieWizardVM.TemplateViewModel.Model != null)
                {
                    MWTemplate template = movieWizardVM.TemplateViewModel.Model;
                    if (movieWizardVM.CurrentThemeViewModel.IsBonus)
                    {
                        GAnalyticsHelper.Instance.TrackEvent("Level 2", "Use Bonus Theme", "Editing", "Editing screen");
                        string level3 = string.Format("Bonus Theme - {0}", template.GetThememName());
                        GAnalyticsHelper.Instance.TrackEvent("Level 3", level3, "Use Bonus Theme", "Editing screen");
                    }
                    else
                    {
                        if (EditingSolution.Manager.CurrentItem.Setting.Resolution.IsPortraitVideo)
                        {
                            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Use Vertical Theme", "Editing", "Editing screen");
                            string level3 = string.Format("Movie Theme - {0}", template.GetThememName());
                            GAnalyticsHelper.Instance.TrackEvent("Level 3", level3, "Use Vertical Theme", "Editing screen");
                        }
                        else
                        {
                            if (template.PackageAffiliation == (int)ProductType.LifeThemes)
                            {
                                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Use LifeThemes Pro", "Editing", "Editing screen");
                                string level3 = string.Format("Movie Theme - {0}", template.GetThememName());
                                GAnalyticsHelper.Instance.TrackEvent("Level 3", level3, "Use LifeThemes Pro", "Editing screen");
                            }
                            else if (template.PackageAffiliation == (int)ProductType.FreeThemesPackDay)
                            {
                                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Use My Day Theme", "Editing", "Editing screen");
                                string level3 = string.Format("Movie Theme - {0}", template.GetThememName());
                                GAnalyticsHelper.Instance.TrackEvent("Level 3", level3, "Use My Day Theme", "Editing screen");
                            }
                            else if (template.PackageAffiliation == (int)ProductType.FreeThemesPackAction)
                            {
                                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Use Action Theme", "Editing", "Editing screen");
                                string level3 = string.Format("Movie Theme - {0}", template.GetThememName());
                                GAnalyticsHelper.Instance.TrackEvent("Level 3", level3, "Use Action Theme", "Editing screen");
                            }
                            else if (template.PackageAffiliation == (int)ProductType.FreeThemesPackVertical)
                            {
                                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Use Vertical Theme", "Editing", "Editing screen");
                                string level3 = string.Format("Movie Theme - {0}", template.GetThememName());
                                GAnalyticsHelper.Instance.TrackEvent("Level 3", level3, "Use Vertical Theme", "Editing screen");
                            }
                            else if (template.PackageAffiliation == (int)ProductType.BasicThemes)
                            {
                                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Use Basic Theme", "Editing", "Editing screen");
                                string level3 = string.Format("Movie Theme - {0}", template.GetThememName());
                                GAnalyticsHelper.Instance.TrackEvent("Level 3", level3, "Use Basic Theme", "Editing screen");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the theme with the given id without showing the wizard, using the same timeline
        /// checks.
        /// </summary>
        public static void ApplyMovieWizard4OneClickVideoStory(string themeId)
        {
            AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);

            Timeline timeline = EditingViewSolution.Current.Movie as Timeline;

            int layerIndex = timeline == null ? (int)ThemeLayerType.NoScene : timeline.GetFirstNonEmptyVideoTrackIndex();

            if (timeline == null || timeline.Duration <= 0 || layerIndex == (int)ThemeLayerType.NoScene)
            {
                return;
            }

            if (layerIndex == (int)ThemeLayerType.TextOrGraphics
                || layerIndex == (int)ThemeLayerType.MessyBlank)
            {
                DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(Strings.EditingUICannotApplyTheme, Strings.EditingUIDialogSelleVan, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Use dropzone > 1-Click Video Story", "Editing");

            MovieWizardViewModel movieWizardVM = null;

            try
            {
                //get intro and outro text
                if (timeline.HasMovieThemeItem)
                {
                    movieWizardVM = new MovieWizardViewModel(timeline, timeline.AppliedMovieThemeID, timeline.GetIntroText(), timeline.GetOutroText());
                }
                else
                {
                    movieWizardVM = new MovieWizardViewModel(timeline, null, null);
                }

                movieWizardVM.SelectMovieTheme(themeId);

                // Unlike DiaplayMovieWizard, this path refuses clip mode whatever the license
                // allows.
                if (timeline.MovieMode == MovieMode.ClipMode)
                {
                    return;
                }
                else
                {
                    // Nothing is applied when SelectMovieTheme leaves no current theme.
                    if (movieWizardVM.CurrentThemeViewModel == null)
                    {
                        return;
                    }

                    movieWizardVM.SaveDefaultOptions();
                    FileInfo info = new FileInfo(movieWizardVM.CurrentThemeViewModel.TemplateFile);
                    DirectoryInfo dir = info.Directory;
                    if (dir.Exists)
                    {
                        SendGA(movieWizardVM);

                        // useHistory keeps its default here, so this path opens an undo unit
                        // around the theme change.
                        MovieWizardAdder movieWizardAdder = new MovieWizardAdder(timeline, movieWizardVM.TemplateViewModel.Model, dir, movieWizardVM.TemplateViewModel.ApplySceneDetection);
                        movieWizardAdder.Apply();
                    }
                }
            }
            finally
            {
                if (movieWizardVM != null)
                {
                    movieWizardVM.Dispose();
                }
            }

            // Reached only when the try block runs to its end; the early returns skip it, and this
            // path never publishes ApplyThemeFinishedEvent.
            EditingViewSolution.OnTimelineChanged();
        }

        #endregion
    }
}
