using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SelleVan;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.EditingUI;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The tests that open a title in the editing manager (the program's and the editor's), and
    /// those that share the recent projects list, run alone.
    /// </summary>
    [CollectionDefinition("EditingTitles", DisableParallelization = true)]
    public class EditingTitlesCollection
    {
    }

    /// <summary>
    /// The SelleVan program (011): the jobs ProgramTests leaves out, through the parts that load
    /// without WPF. PageEditing's toolbar asks the editor's EditingMethods whether the movie can
    /// be saved and exported; MainWindow starts ProjectAutoSaver with the configured minutes. (The pages, HeaderBar and MainWindow are WPF controls;
    /// PageStartViewModel is a DependencyObject, DropZoneDragDrop implements IDragDropHandler over
    /// WPF drag events, the editor's EditingViewManager subscribes through CompositeWpfEvent, which
    /// reaches for the WPF dispatcher, and the crash recovery and NewProjectSaved read
    /// Configuration, which holds a Rect: none of them loads here.)
    /// </summary>
    [Collection("EditingTitles")]
    public class ProgramJobTests
    {
        #region Edit a movie (PageEditing -> the editor's EditingMethods)

        /// <summary>
        /// PageEditing's toolbar offers Save for a movie with content and unsaved changes, and Export
        /// for any movie with content, as the editor's EditingMethods reports them.
        /// </summary>
        [Fact]
        public void EditMovie_ToolbarSavesAChangedMovieWithContentAndExportsAnyWithContent()
        {
            const int titleId = 70701;
            EditTitle title = EditingSolution.Manager.AddEditTitle(titleId);
            int previousTitle = EditingSolution.Manager.CurrentTitleId;
            EditingMethods editing = SingletonObject<EditingMethods>.Instance;
            try
            {
                EditingSolution.Manager.CreateAdvMovie(title);
                title.ActiveMode = SelleVan.Movie.Interface.MovieMode.Expert;
                EditingSolution.Manager.CurrentTitleId = titleId;
                Timeline movie = EditingViewSolution.Current.Movie;
                VideoTrack pictures = new VideoTrack();
                movie.AddTrack(pictures);

                Assert.True(editing.IsEmpty);
                Assert.False(editing.IsChanged(false));

                pictures.Insert(new List<VisualItem> { new ImageItem(null, 0, 30, 30.0) }, -1, TrackOperateMode.Normal);

                Assert.False(editing.IsEmpty);
                Assert.True(editing.IsChanged(false));
            }
            finally
            {
                EditingSolution.Manager.RemoveEditTitle(titleId);
                EditingSolution.Manager.CurrentTitleId = previousTitle;
            }
        }

        #endregion

        #region Auto-save (ProjectAutoSaver)

        private static System.Timers.Timer TimerOf(ProjectAutoSaver saver)
        {
            return (System.Timers.Timer)typeof(ProjectAutoSaver)
                .GetField("_autoSaveTimer", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(saver);
        }

        /// <summary>
        /// MainWindow starts the saver with the configured minutes in milliseconds, starts it again
        /// and updates the interval when the settings change, and stops it on unload.
        /// </summary>
        [Fact]
        public void AutoSave_RunsOneTimerAtTheGivenIntervalFollowsAChangeAndStops()
        {
            var saver = new ProjectAutoSaver();
            try
            {
                saver.Start(10 * 60 * 1000);
                System.Timers.Timer timer = TimerOf(saver);
                Assert.True(timer.Enabled);
                Assert.Equal(600000d, timer.Interval);

                saver.Start(60 * 1000);
                Assert.Same(timer, TimerOf(saver));
                Assert.Equal(600000d, timer.Interval);

                saver.UpdateInterval(5 * 60 * 1000);
                Assert.Equal(300000d, timer.Interval);

                saver.Stop();
                Assert.False(timer.Enabled);
                Assert.Null(TimerOf(saver));
            }
            finally
            {
                saver.Stop();
            }
        }

        #endregion
    }
}
