using System;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.EditingUI;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// Jobs that broke where one state had two values, set under one name and read under another:
    /// the row height of a track added to the timeline and of one the track-size menu resized.
    /// (TimelineViewModel and TrackViewModel, which copy the height onto a new track and run the
    /// menu's command, derive from WPF types and do not load here; the tests go through the height
    /// rule they call. The property panel's PropertyManager, the library's MediaGroupViewModel that
    /// regroups a relabelled clip and the drop line are WPF types as well, with no plain part that
    /// reads the ratio, the label grouping or the drop mode.)
    /// </summary>
    public class EnumStateTests
    {
        /// <summary>
        /// A track added later takes the timeline's TrackHeight, Medium, and its row
        /// (TrackViewModel.ActualHeight) is the height rule's value for it: a video row is large,
        /// an audio row small, never 0 px.
        /// </summary>
        [Fact]
        public void TrackAddedLater_RowHasTheDefaultHeight()
        {
            // As TimelineViewModel sets it before tracks are added, and copies it onto each new one.
            TrackHeight addedTrackHeight = TrackHeight.Medium;

            Assert.Equal(TimeLineConstant.LARGE_TRACK_HEIGHT, TimeLineConstant.GetTrackHeightByType(addedTrackHeight, TrackViewModelType.VideoTrack));
            Assert.Equal(TimeLineConstant.MIN_TRACK_HEIGHT, TimeLineConstant.GetTrackHeightByType(addedTrackHeight, TrackViewModelType.AudioTrack));
        }

        /// <summary>
        /// The track-size menu hands its item's height to ChangeTrackHeightCommand, which parses the
        /// name and sets it on every video and audio track of the timeline (a track the engine adds
        /// is of the kind ChangeTrackHeight tests); the rows are then small, mixed (video large,
        /// audio small) and large.
        /// </summary>
        [Theory]
        [InlineData(TrackHeight.Minimum, 18, 18)]
        [InlineData(TrackHeight.Mixed, 55, 18)]
        [InlineData(TrackHeight.Extended, 55, 55)]
        public void TrackSizeMenu_ResizesVideoAndAudioRows(TrackHeight menuItem, double videoRow, double audioRow)
        {
            // As the command's handler in TimelineViewModel reads the menu item's parameter.
            object param = menuItem;
            TrackHeight height = (TrackHeight)Enum.Parse(typeof(TrackHeight), param.ToString());

            Timeline timeline = new Timeline();
            timeline.AddTrack(true, true);
            foreach (Track track in timeline.Tracks)
            {
                // As ChangeTrackHeight picks the tracks it resizes.
                Assert.True(track.Type == TrackType.Visual || track.Type == TrackType.Audio);
            }

            Assert.Equal(videoRow, TimeLineConstant.GetTrackHeightByType(height, TrackViewModelType.VideoTrack));
            Assert.Equal(audioRow, TimeLineConstant.GetTrackHeightByType(height, TrackViewModelType.AudioTrack));
        }
    }
}
