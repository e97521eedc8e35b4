using System;
using SelleVan.Editing;
using SelleVan.EditingUI;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The editor (001), easy mode: a new easy movie from the editing manager has the storyboard's
    /// tracks (video, the video's audio, text, music, narration), and the beat detection of the
    /// storyboard (EasyModeDetectionCommandHelper through AudioBeatRuleHelper) refuses only a clip
    /// on its narration track. The storyboard's view models derive from WPF types and do not load here.
    /// </summary>
    [Collection("EditingTitles")]
    public class EditorEasyModeTests
    {
        [Theory]
        [InlineData(3, false)]
        [InlineData(4, true)]
        public void EasyModeBeatDetectionRefusesOnlyTheNewEasyMoviesNarrationTrack(int trackIndex, bool isNarration)
        {
            const int titleId = 60621;
            EditTitle title = EditingSolution.Manager.AddEditTitle(titleId);
            try
            {
                EditingSolution.Manager.CreateEasyMovie(title);
                Timeline movie = title.EasyMovie.Movie;
                AudioItem clip = new AudioItem { StartTime = 0, Duration = 100 };
                movie.ReadOnlyTracks[trackIndex].Insert(clip, SelleVan.Common.TrackOperateMode.Normal);

                Assert.Equal(isNarration, AudioBeatRuleHelper.IsInNarrationTrack(clip));
                GC.KeepAlive(movie);
            }
            finally
            {
                EditingSolution.Manager.RemoveEditTitle(titleId);
            }
        }
    }
}
