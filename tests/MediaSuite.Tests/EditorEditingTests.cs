using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.EditingUI;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The editor (001), editing in both modes: a movie of three clips made as a drop from
    /// the library makes them (TimelineHelper.CreateVisualItemFromAssetID) over the engine stand-in;
    /// a clip split and undone, the storyboard's cut, copy and paste (EasyModeClipboard). The view
    /// models that run these on a click or a menu (ItemEventHelper.DoCutting, EasyModeViewModel)
    /// derive from WPF types and do not load here: the split is done as DoCutting does it.
    /// UndoRedoChangedEvent, which the history publishes for the Undo/Redo buttons, can't be
    /// subscribed to here (its subscription takes a WPF dispatcher).
    /// </summary>
    [Collection("EditingTitles")]
    public class EditorEditingTests
    {
        private const int TitleId = 60631;

        /// <summary>
        /// Opens a new movie of the mode as the current one, runs the test on it, and closes it.
        /// </summary>
        private static void WithMovie(MovieMode mode, Action<Timeline> test)
        {
            EditTitle title = EditingSolution.Manager.AddEditTitle(TitleId);
            int previousTitle = EditingSolution.Manager.CurrentTitleId;
            try
            {
                if (mode == MovieMode.Easy)
                {
                    EditingSolution.Manager.CreateEasyMovie(title);
                }
                else
                {
                    EditingSolution.Manager.CreateAdvMovie(title);
                }
                title.ActiveMode = mode;
                EditingSolution.Manager.CurrentTitleId = TitleId;
                EditingSolution.Manager.SetMovieSetting(new SelleVan.MovieOption.Interface.MovieSetting { FrameRate = VMDFrameRate.FromDouble(30) });
                test(EditingViewSolution.Current.Movie);
            }
            finally
            {
                EditingSolution.Manager.RemoveEditTitle(TitleId);
                EditingSolution.Manager.CurrentTitleId = previousTitle;
            }
        }

        /// <summary>
        /// Three clips as the library's drop makes them from its video files, one after the other.
        /// </summary>
        private static List<VisualItem> ThreeClips()
        {
            List<VisualItem> clips = new[] { "one.mp4", "two.mp4", "three.mp4" }
                .Select(name => SelleVan.EditingUI.TimelineHelper.CreateVisualItemFromAssetID(AssetId.FromFile(Path.Combine(Path.GetTempPath(), name))))
                .ToList();
            for (int i = 1; i < clips.Count; i++)
            {
                clips[i].StartTime = clips[i - 1].EndTime;
            }
            return clips;
        }

        [Fact]
        public void SplitAClipAndUndoIt()
        {
            WithMovie(MovieMode.Expert, movie =>
            {
                Track track = movie.ReadOnlyTracks.OfType<VideoTrack>().First();
                List<VisualItem> clips = ThreeClips();
                Assert.All(clips, clip => Assert.True(clip.Duration > 0 && clip.ItemType == ItemType.VideoItem));
                track.Insert(clips, -1, TrackOperateMode.Normal);
                VisualItem middle = clips[1];
                long start = middle.StartTime;
                long length = middle.Duration;
                History history = EditingViewSolution.Current.History;

                // ItemEventHelper.DoCutting, without the step's view refresh (WPF).
                history.Start("UndoUnit_Cut");
                track.Cut(middle, start + 10);
                history.Commit();

                Assert.Equal(4, track.Items.Count);
                Assert.Equal(new long[] { 10, length - 10 }, new[] { middle.Duration, track.Items[2].Duration });
                Assert.Equal(start + 10, track.Items[2].StartTime);
                Assert.Equal("UndoUnit_Cut", history.UndoName);

                history.Undo();

                Assert.Equal(clips, track.Items);
                Assert.Equal(length, middle.Duration);
                Assert.True(history.CanRedo);
            });
        }

        [Fact]
        public void StoryboardCopyAndCutStopAtTheLicenceSoPasteHasNothingToPut()
        {
            WithMovie(MovieMode.Easy, movie =>
            {
                VideoTrack videoTrack = movie.ReadOnlyTracks.OfType<VideoTrack>().First();
                ExpressTrackOperation storyboard = new ExpressTrackOperation(videoTrack);
                History history = EditingViewSolution.Current.History;
                List<VisualItem> clips = ThreeClips();
                storyboard.Add(0, clips, true);
                EasyModeClipboard clipboard = new EasyModeClipboard();

                Assert.False(clipboard.Copy(new[] { clips[1] }));
                clipboard.Cut(new[] { clips[1] }, storyboard, history);
                clipboard.Paste(1, storyboard, history);

                Assert.False(clipboard.HasItems);
                Assert.Equal(clips, videoTrack.Items);
                Assert.False(history.CanUndo);
            });
        }
    }
}
