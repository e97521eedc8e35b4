/*
 * Drives editor tools outside WPF and checks the timeline values they leave behind. A pre-trim
 * runs through the private TrimItem found by reflection, and a transition duration is set through
 * its view model and undone through its own History. A subtitle file is laid onto a fresh expert
 * movie and exported again, and a timeline setting is rebuilt from a chosen name and frame rate.
 * The subtitle test registers an edit title on the shared EditingSolution.Manager and makes it
 * current; in finally it removes the title, restores the previous current title and deletes its
 * temp files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.EditingUI;
using SelleVan.Movie.Interface;
using SelleVan.MovieOption.Interface;
using SelleVan.Utilities.UndoRedo;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The editor's tools, subtitles and settings (001), in the parts that load without
    /// WPF: the library's asset view models, DurationSettingViewModel, the settings (Configuration
    /// holds WPF values) and the dialogs do not load here.
    /// </summary>
    public class EditorToolsTests
    {
        /// <summary>
        /// Builds a video clip with no asset, placed at start with the given length and left and
        /// right offsets.
        /// </summary>
        private static VideoItem Clip(long start, long duration, long leftOffset, long rightOffset)
        {
            return new VideoItem { StartTime = start, Duration = duration, LeftOffset = leftOffset, RightOffset = rightOffset };
        }

        [Fact]
        public void PreTrimWithMoveKeepsTheClipsStartAndPullsTheNextClipToItsNewEnd()
        {
            VideoTrack track = new VideoTrack();
            VideoItem trimmed = Clip(0, 100, 0, 100);
            VideoItem next = Clip(100, 50, 0, 0);
            track.Insert(new List<VisualItem> { trimmed, next }, -1, TrackOperateMode.Normal);
            // The parameter list picks the exact overload; if TrimItem's signature changes,
            // GetMethod returns null and the Invoke below fails with a NullReferenceException.
            MethodInfo trimItem = typeof(PreTrimHelper).GetMethod("TrimItem", BindingFlags.NonPublic | BindingFlags.Static, null,
                new[] { typeof(Track), typeof(VisualItem), typeof(long), typeof(long), typeof(long), typeof(PreTrimCutType), typeof(PreTrimPlace), typeof(bool) }, null);

            // The dialog moved the mark in from 0 to 20 and the user chose "move".
            trimItem.Invoke(null, new object[] { track, trimmed, 20L, 0L, -20L, PreTrimCutType.Move, PreTrimPlace.Timeline, true });

            // The clip stays at 0 but loses its first 20 frames: its length of 100 becomes 80 and
            // LeftOffset becomes 20.
            Assert.Equal(new long[] { 0, 80, 20 }, new[] { trimmed.StartTime, trimmed.Duration, trimmed.LeftOffset });
            // Move pulls next from 100 back to 80, the trimmed clip's new end, so no gap is left.
            Assert.Equal(trimmed.EndTime, next.StartTime);
        }

        [Fact]
        public void SetTransitionDurationChangesTheTransitionAsOneUndoStep()
        {
            History history = new History();
            // The transition gets its own History so that the undo step can be read without a
            // current movie.
            TransitionItem transition = new TransitionItem(null, 100, 30, 30.0) { UndoHistory = history };
            SetTransDurationViewModel viewModel = new SetTransDurationViewModel();
            // SetTransItem is private; calling it binds the view model to this transition before
            // Duration is set.
            typeof(SetTransDurationViewModel).GetMethod("SetTransItem", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, new object[] { transition });

            // The change is made and committed first; then the play head follows it through the
            // editing view (EditingViewSolution.MovieView), which needs WPF.
            Assert.Throws<TypeLoadException>(() => viewModel.Duration = 20);

            // The new length lands on the transition, and the step is closed under the
            // transition-duration name even though the view follow-up threw.
            Assert.Equal(20, transition.Duration);
            Assert.False(history.IsStarted);
            Assert.Equal("UndoUnit_SetTransitionDuration", history.UndoName);
            // The change is taken back first; then the step's view refresh
            // (EditingViewSolution.OnTimelineChanged) needs WPF, which does not load here.
            Assert.Throws<TypeLoadException>(() => history.Undo());
            Assert.Equal(30, transition.Duration);
            // After undo, the view model also reports 30, matching the transition.
            Assert.Equal(30, viewModel.Duration);
        }

        [Fact]
        public void SubtitleFileImportedOntoANewExpertMovieIsExportedBackAsTheSameSrt()
        {
            const int titleId = 61401;
            EditTitle title = EditingSolution.Manager.AddEditTitle(titleId);
            int previousTitle = EditingSolution.Manager.CurrentTitleId;
            // A GUID name keeps repeated or parallel runs from sharing a file; the export is
            // written next to it as .out.srt.
            string source = Path.Combine(Path.GetTempPath(), "subtitles-" + Guid.NewGuid().ToString("N") + ".srt");
            string exported = Path.ChangeExtension(source, ".out.srt");
            try
            {
                EditingSolution.Manager.CreateAdvMovie(title);
                title.ActiveMode = MovieMode.Expert;
                title.AdvMovie.Setting = new MovieSetting { FrameRate = VMDFrameRate.FromDouble(25) };
                EditingSolution.Manager.CurrentTitleId = titleId;
                // Single asserts that a new expert movie comes with exactly one subtitle track,
                // and it throws otherwise.
                SubtitleTrack track = EditingViewSolution.Current.Movie.ReadOnlyTracks.OfType<SubtitleTrack>().Single();
                File.WriteAllText(source, "1\r\n00:00:01,000 --> 00:00:02,500\r\nHello\r\n\r\n2\r\n00:00:03,040 --> 00:00:04,000\r\nWorld\r\n");

                // What the subtitle track's import does with each entry of the file.
                List<VisualItem> items = new List<VisualItem>();
                foreach (SrtSubtitleEntry entry in SrtSubtitleParser.ParseFile(source))
                {
                    // At 25 fps, the entry at 1 s becomes frame 25 and the one at 3.04 s becomes
                    // frame 76.
                    long start = RefTime.DurationToFrameCount(entry.StartTime.Ticks, track.FrameRate);
                    TextItem item = new TextItem(LibraryHelper.GetEffectAssetId(EffectGuids.Subtitle, -1), EffectGuids.Subtitle, start,
                        Math.Max(1, RefTime.DurationToFrameCount(entry.EndTime.Ticks, track.FrameRate) - start), track.FrameRate);
                    item.TextEffectProperty.Properties.OfType<FXPropertyText>().First().Value = entry.Text;
                    // The exact start and end ticks are handed to the track alongside the
                    // frame-based item.
                    track.SetSubtitleTimelineTime(item, entry.StartTime.Ticks, entry.EndTime.Ticks);
                    items.Add(item);
                }
                track.Insert(items, -1, TrackOperateMode.Normal);

                Assert.True(EditingViewSolution.HasCurrentSubtitles());
                Assert.True(EditingViewSolution.ExportCurrentSubtitleToSrtFile(exported));

                // Entries are projected to strings so that the sequences compare by value. The 2.5
                // s end falls between frames 62 and 63 at 25 fps, yet it must come back unchanged.
                Assert.Equal(
                    SrtSubtitleParser.ParseFile(source).Select(e => e.StartTime + "|" + e.EndTime + "|" + e.Text),
                    SrtSubtitleParser.ParseFile(exported).Select(e => e.StartTime + "|" + e.EndTime + "|" + e.Text));
                Assert.Equal(new long[] { 25, 76 }, items.Select(i => i.StartTime));
            }
            finally
            {
                // File.Delete ignores a missing file, so cleanup still works when the test failed
                // before writing.
                File.Delete(source);
                File.Delete(exported);
                EditingSolution.Manager.RemoveEditTitle(titleId);
                EditingSolution.Manager.CurrentTitleId = previousTitle;
            }
        }

        [Fact]
        public void TimelineSettingIsBuiltFromTheChosenNameAndFrameRate()
        {
            MovieSetting current = new MovieSetting
            {
                MovieName = "Old",
                Resolution = VMDResolution.FromInt(1920, 1080),
                AspectRatio = VMDAspectRatio.From16x9(),
                FrameRate = VMDFrameRate.FromDouble(25)
            };
            // The test starts from a 1080p, 16:9, 25 fps setting and changes only the name and the
            // frame rate in the view model.
            TimelineSetting viewModel = TimelineSetting.GetTimelineSetting(current);

            viewModel.Name = "Holiday";
            // Single also checks that the list holds exactly one 50 fps entry.
            viewModel.FrameRate = TimelineSetting.FrameRates.Single(rate => rate == PredefinedFrameRates.Type_50);
            MovieSetting chosen = viewModel.BuildSetting(current);

            Assert.Equal("Holiday", chosen.MovieName);
            Assert.Equal(50.0, chosen.FrameRate.DoubleValue, 3);
            Assert.True(chosen.Resolution == current.Resolution);
            // The new setting takes the chosen values and keeps the resolution, while current
            // still reports 25 fps, so BuildSetting leaves its argument's frame rate untouched.
            Assert.Equal(25.0, current.FrameRate.DoubleValue, 3);
        }
    }
}
