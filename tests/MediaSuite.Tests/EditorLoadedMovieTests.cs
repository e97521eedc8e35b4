using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.EditingUI;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The editor (001) on a movie opened as the editing page opens it: the loader
    /// (EditingViewManager.StartMovieLoad → LoadAsync) over the engine stand-in, then the jobs a
    /// user starts on it through the editor's own helpers and view models that load here.
    /// </summary>
    [Collection("EditingTitles")]
    public class EditorLoadedMovieTests
    {
        private const int TitleId = 60701;

        /// <summary>
        /// Loads a new title as the editing page does, runs the test on it, and closes it.
        /// </summary>
        private static void WithLoadedMovie(Action<EditTitle> test)
        {
            int previousTitle = EditingSolution.Manager.CurrentTitleId;
            try
            {
                EditingSolution.Manager.Loader.PreLoad(new TitleLoadInfo { TitleId = TitleId });
                bool settingLoaded = false;
                EditingSolution.Manager.Loader.LoadAsync(ref settingLoaded);
                test(EditingSolution.Manager.CurrentTitle);
            }
            finally
            {
                EditingSolution.Manager.RemoveEditTitle(TitleId);
                EditingSolution.Manager.CurrentTitleId = previousTitle;
            }
        }

        /// <summary>
        /// The library's drop (TimelineHelper.CreateVisualItemFromAssetID, which the storyboard's
        /// and the timeline's drops call) makes a clip at the loaded movie's frame rate.
        /// </summary>
        [Fact]
        public void LibraryDropOnALoadedMovieMakesClipsAtItsFrameRate()
        {
            WithLoadedMovie(title =>
            {
                Assert.NotNull(title.AdvMovie.Setting);
                List<VisualItem> clips = new[] { "one.mp4", "two.mp4", "three.mp4" }
                    .Select(name => SelleVan.EditingUI.TimelineHelper.CreateVisualItemFromAssetID(AssetId.FromFile(Path.Combine(Path.GetTempPath(), name))))
                    .ToList();
                VideoTrack track = EditingViewSolution.Current.Movie.ReadOnlyTracks.OfType<VideoTrack>().First();
                track.Insert(clips, -1, TrackOperateMode.Normal);

                double seconds = clips[0].Duration / EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
                Assert.Equal(3, track.Items.Count);
                Assert.Equal(10, seconds);
            });
        }

        /// <summary>
        /// A double-click on a library tile opens the pre-trim (FileAssetViewModel.PreTrim →
        /// PreTrimHelper.ShowPreTrimDlg) with the asset's marks: a video file spans its length, and
        /// marks set in the dialog give the trimmed length.
        /// </summary>
        [Fact]
        public void LibraryPreTrimOpensOverTheWholeVideoAndSetsItsMarks()
        {
            WithLoadedMovie(title =>
            {
                AssetId video = AssetId.FromFile(Path.Combine(Path.GetTempPath(), "pretrim.mp4"));
                IMediaAsset asset = video.MediaAsset;
                double frameRate = EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
                PreTrimViewModel trim = new PreTrimViewModel(video, SelleVan.EditingUI.PreTrimType.Video, PreTrimPlace.AssetManager, false,
                    RefTime.DurationToFrameCount(asset.MarkIn, frameRate), RefTime.DurationToFrameCount(asset.MarkOut, frameRate));

                Assert.Equal(new long[] { 0, 250, 250 }, new[] { trim.MarkIn, trim.MarkOut, trim.TotalFrameCount });
                trim.MarkIn = 50;
                trim.MarkOut = 200;
                Assert.Equal(150, trim.Length);
            });
        }
    }
}
