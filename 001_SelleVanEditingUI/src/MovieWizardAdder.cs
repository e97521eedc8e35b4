/*
 * Applies a movie theme template to a timeline behind a modal progress dialog that can be
 * cancelled. Apply starts loading the template folder asynchronously and then blocks in the
 * dialog. When loading completes, work moves to the dispatcher thread, which either applies the
 * theme at once or first runs scene detection and applies the theme when detection finishes. The
 * cancel command and both completion paths share the state flags. Each path closes the dialog
 * through FinishApplyMovieWizard, and that ends the blocking call.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using SelleVan.AssetsManager;
using SelleVan.Assets;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie;
using System.ComponentModel;
using System.Windows.Threading;
using SelleVan.NVResources;
using SelleVan.Movie.Interface;

namespace SelleVan.EditingUI
{
    public class MovieWizardAdder : DispatcherObject
    {
        #region Fields

        private MovieWizardLoader _loader;
        /// <summary>
        /// These are static, so every instance shares the dialog and its view model; the dialog is
        /// rebuilt after each close, while the view model is reused with its cancel command rebound
        /// to the current instance.
        /// </summary>
        private static ProgressDlg ProgressDialog;
        private static ProgressEventViewModel<int> ProgressViewModel;
        /// <summary>
        /// Set when scene detection is launched and when its completion runs; the cancel handler
        /// reads both to tell whether an undo unit is still open.
        /// </summary>
        private bool _isSceneDetectionStarted = false;
        private bool _isSceneDetectionCompleted = false;
        private bool _isCancelled = false;
        private MWSceneDetectionOperation _sceneOperation = null;
        /// <summary>
        /// When false, no undo unit is started, and the history is flushed instead of committed
        /// after the theme change.
        /// </summary>
        private bool useHistory = true;

        #endregion

        #region Constructors

        public MovieWizardAdder(Timeline timeline, MWTemplate template, DirectoryInfo dir, bool applySceneDetection, bool useHistory = true)
        {
            Timeline = timeline;
            Template = template;
            TemplateDir = dir;
            ApplySceneDetection = applySceneDetection;

            this.useHistory = useHistory;
        }

        #endregion

        #region Public Methods

        public void Apply()
        {
            try
            {
                _isSceneDetectionStarted = false;
                _isSceneDetectionCompleted = false;
                _isCancelled = false;
                

                _loader = new MovieWizardLoader((EditingViewSolution.Current.Library as Library).MediaCategory, false);
                _loader.LoadMovieWizardCompleted += new RunWorkerCompletedEventHandler(loader_LoadMovieWizardCompleted);
                // Loading starts before the dialog is shown because ShowDialog blocks until a
                // completion or cancel path closes the dialog.
                _loader.LoadMovieWizardAsync(TemplateDir.FullName);

                StartApplyMovieWizard();
            }
            catch
            {
            }
            finally
            {
                // Also runs after an exception; if an earlier path already closed the dialog and
                // disposed the operation, both are null and this call does nothing.
                FinishApplyMovieWizard();
            }
        }

        #endregion

        #region Private Methods

        void loader_LoadMovieWizardCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _loader.LoadMovieWizardCompleted -= new RunWorkerCompletedEventHandler(loader_LoadMovieWizardCompleted);

            // The theme is applied on this object's dispatcher thread; when the event is raised on
            // another thread, the work is queued there.
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(ApplyToTimeline));
            }
            else
            {
                ApplyToTimeline();
            }
        }

        private void ApplyToTimeline()
        {
            // A cancel during loading has already closed the dialog, so the loaded template is
            // dropped.
            if (_isCancelled)
            {
                return;
            }

            if (Template != null && Timeline != null)
            {
                if (ApplySceneDetection)
                {
                    // The undo unit opens before detection starts and stays open until detection
                    // completes or is cancelled.
                    if (Timeline.UndoHistory != null && useHistory)
                    {
                        Timeline.UndoHistory.Start("UndoUnit_MovieWizard", ApplyMovieWizardCallback);
                    }

                    _sceneOperation = Timeline.DoSceneDetectionAsync(Timeline_SceneDetectComplete);

                    _isSceneDetectionStarted = true;
                }
                else
                {
                    ApplyMovieWizard();
                }
            }
        }

        void Timeline_SceneDetectComplete()
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(ApplyMovieWizardSceneDetectComplete));
            }
            else
            {
                ApplyMovieWizardSceneDetectComplete();
            }
        }

        private void CancelApplyTheme(object param)
        {
            _isCancelled = true;

            if (_isSceneDetectionStarted && !_isSceneDetectionCompleted)
            {
                // Cancelling during detection commits the undo unit opened in ApplyToTimeline; the
                // completion callback later sees _isCancelled and stops.
                _sceneOperation.CancelAsync();
                if (Timeline.UndoHistory != null && useHistory)
                {
                    Timeline.UndoHistory.Commit();
                }
                FinishApplyMovieWizard();
            }
            else
            {
                FinishApplyMovieWizard();
            }
        }

        private void ApplyMovieWizardSceneDetectComplete()
        {
            _isSceneDetectionCompleted = true;

            if (_isCancelled)
            {
                return;
            }

            FinishApplyMovieWizard();

            // In power mode, a timeline that already carries a theme has it replaced; in every
            // other case the template is applied fresh.
            if (Timeline.MovieMode == MovieMode.PowerMode && Timeline.HasMovieThemeItem)
            {
                Timeline.ReplaceMovieTheme(Template);
            }
            else
            {
                Timeline.ApplyMovieTheme(Template);
            }

            if (Timeline.UndoHistory != null)
            {
                if (useHistory)
                    Timeline.UndoHistory.Commit();
                else
                    Timeline.UndoHistory.Flush();
            }
        }

        private void ApplyMovieWizard()
        {
            FinishApplyMovieWizard();
            if (Timeline.UndoHistory != null && useHistory)
            {
                Timeline.UndoHistory.Start("UndoUnit_MovieWizard", ApplyMovieWizardCallback);
            }

            if (Timeline.MovieMode == MovieMode.PowerMode && Timeline.HasMovieThemeItem)
            {
                Timeline.ReplaceMovieTheme(Template);
            }
            else
            {
                Timeline.ApplyMovieTheme(Template);
            }

            if (Timeline.UndoHistory != null)
            {
                if (useHistory)
                    Timeline.UndoHistory.Commit();
                else
                    Timeline.UndoHistory.Flush();
            }
        }

        /// <summary>
        /// Passed to UndoHistory.Start. In easy mode it queues a seek to position 0, then raises
        /// the timeline-changed notification.
        /// </summary>
        private void ApplyMovieWizardCallback()
        {
            if (EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                EditingViewSolution.EditViewModel.CurrentEasyModel.NeedToSeekPosList.Add(0);
            }
            EditingViewSolution.OnTimelineChanged();
        }

        private void StartApplyMovieWizard()
        {
            if (ProgressViewModel == null)
            {
                ProgressViewModel = new ProgressEventViewModel<int>(0, 100) { IsCancelEnabled = true, IsIndeterminate = true, Text = Strings.EditingUIApplyingTheme };
            }

            ProgressViewModel.CancelCommand = new DelegateCommand<object>(CancelApplyTheme);
            ProgressViewModel.Value = 0;

            if (ProgressDialog == null)
            {
                ProgressDialog = new ProgressDlg(null) { DataContext = ProgressViewModel };
            }
            ProgressDialog.IsFinished = false;
            // Blocks in a nested message loop until FinishApplyMovieWizard closes the dialog, so
            // Apply does not return until the theme work ends or is cancelled.
            ProgressDialog.ShowDialog();
        }

        private void FinishApplyMovieWizard()
        {
            if (ProgressDialog != null)
            {
                ProgressDialog.IsFinished = true;
                ProgressDialog.Close();
            }
            // Setting the static field to null forces a new dialog on the next run, because a
            // closed window cannot be shown again.
            ProgressDialog = null;
            
            if (_sceneOperation != null)
            {
                _sceneOperation.Dispose();
                _sceneOperation = null;
            }
        }

        #endregion

        #region Public Properties

        public Timeline Timeline { get; private set; }

        public MWTemplate Template { get; private set; }

        public DirectoryInfo TemplateDir { get; private set; }

        public bool ApplySceneDetection { get; private set; }

        #endregion
    }
}
