/*
 * Checks the timeline editor's rules that run without WPF: each test builds its own items and
 * asserts on the values the editor code returns or leaves behind. The rhythm tests lay picture and
 * video clips on music beats, then read back starts, durations, the snapped list and the replaced
 * flag. The readjust test also drives the undo history. Tests that need a current movie register
 * an edit title on the shared EditingSolution.Manager and make it current; in finally they remove
 * it and restore the previous current title. The EditingTitles collection keeps xUnit from running
 * these tests alongside other classes in that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ellemex.License;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.EditingUI;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The editor (001), the editor jobs the other editor tests leave open, in the parts that load
    /// without WPF: the rhythm rules of the timeline over the engine stand-in (clips laid on the beats
    /// of the music, the narration track), the grouped sort of the media library, the subtitle time
    /// strings, the key-frame lane's time and audio-level arithmetic, the licence refusing 5.1 audio
    /// in the timeline settings, and the frame/time conversion of the sample player. Cut, copy, paste
    /// and undo live only in TimelineViewModel and the item view models (DependencyObjects); the
    /// selection they act on (SelectionHelper) touches SourceItemViewModel on every change; neither
    /// loads here.
    /// </summary>
    [Collection("EditingTitles")]
    public class EditorTimelineTests
    {
        #region Timeline: rhythm over the engine stand-in

        /// <summary>
        /// A music clip at start with beat markers at the given positions (frames from the clip start).
        /// </summary>
        private static AudioItem MusicWithBeats(long start, long duration, params long[] beats)
        {
            AudioItem music = new AudioItem { StartTime = start, Duration = duration };
            // Beat positions count from the clip start, as the readjust test shows: beats 40 and
            // 100 on music starting at 100 end clips at 140 and 200.
            music.BeatMarkerManager.AddRangeEx(beats.Select(b => new Marker(b)));
            return music;
        }

        private static ImageItem Picture(long start, long duration)
        {
            // No asset is given; the rhythm tests read only the clip's start and duration.
            return new ImageItem(null, start, duration, 30.0);
        }

        [Fact]
        public void RhythmLaysClipsEndToEndOnTheBeatsAndKeepsLengthsAfterTheLastBeat()
        {
            List<VisualItem> clips = new List<VisualItem> { Picture(0, 30), Picture(30, 30), Picture(60, 30), Picture(90, 40) };
            bool replaced;
            List<VisualItem> snapped;

            // Offset 10 skips the beat at 5, so the first clip starts at 10 and runs to the beat
            // at 50 (40). The next two fill 50 to 120 (70) and 120 to 200 (80). The last clip lies
            // past the last beat and keeps its own 40.
            List<VisualItem> laid = AudioBeatRuleHelper.RebuildItemsBySnapToBeatMarker(10, clips,
                new List<AudioItem> { MusicWithBeats(0, 300, 5, 50, 120, 200) }, out replaced, out snapped, true);

            Assert.Equal(new long[] { 10, 50, 120, 200 }, laid.Select(c => c.StartTime).ToArray());
            Assert.Equal(new long[] { 40, 70, 80, 40 }, laid.Select(c => c.Duration).ToArray());
            // Only the three clips that got a beat-bound length are reported as snapped, and
            // nothing had to be replaced.
            Assert.Equal(clips.Take(3), snapped);
            Assert.False(replaced);
        }

        [Fact]
        public void RhythmKeepsAVideoClipTooShortForItsBeatAndLaysTheNextOneOnIt()
        {
            VideoItem shortVideo = new VideoItem { AssetType = AssetType.Video, Duration = 30, RightOffset = 10 };
            List<VisualItem> clips = new List<VisualItem> { shortVideo, Picture(30, 30) };
            bool replaced;
            List<VisualItem> snapped;

            // The video (30 long, RightOffset 10) is not stretched to the beat at 50: it keeps 30
            // and replaced turns true. The picture after it keeps its start at 30 but is cut to
            // 20, so it ends on that beat, and it alone is reported as snapped.
            AudioBeatRuleHelper.RebuildItemsBySnapToBeatMarker(0, clips,
                new List<AudioItem> { MusicWithBeats(0, 300, 50, 100) }, out replaced, out snapped, true);

            Assert.True(replaced);
            Assert.Equal(30, shortVideo.Duration);
            Assert.Equal(30, clips[1].StartTime);
            Assert.Equal(20, clips[1].Duration);
            Assert.Equal(new[] { clips[1] }, snapped);
        }

        [Fact]
        public void RhythmTakesBeatsOnlyFromMusicOnOtherTracksOverTheDropRange()
        {
            Timeline movie = new Timeline();
            VideoTrack pictures = new VideoTrack();
            AudioTrack musicTrack = new AudioTrack();
            movie.AddTrack(pictures);
            movie.AddTrack(musicTrack);
            // ownBeats sits on the drop track itself and is ignored. On the music track, early (0
            // to 100) and later (400 to 500) overlap the range 50 to 450, noBeats has no markers,
            // and outside starts at 900.
            AudioItem ownBeats = MusicWithBeats(0, 100, 10);
            AudioItem later = MusicWithBeats(400, 100, 10);
            AudioItem early = MusicWithBeats(0, 100, 10);
            AudioItem noBeats = MusicWithBeats(100, 100);
            AudioItem outside = MusicWithBeats(900, 100, 10);
            pictures.Insert(ownBeats, TrackOperateMode.Normal);
            musicTrack.Insert(new List<VisualItem> { later, early, noBeats, outside }, -1, TrackOperateMode.Normal);

            List<AudioItem> found = AudioBeatRuleHelper.GetAudioItemsWithBeats(movie, pictures, 50, 450);

            // The result is expected in start order even though later was inserted first; a null
            // timeline yields an empty list rather than throwing.
            Assert.Equal(new[] { early, later }, found);
            Assert.Empty(AudioBeatRuleHelper.GetAudioItemsWithBeats(null, pictures, 0, 1000));
            // Keeps the timeline reachable until the assertions are done.
            GC.KeepAlive(movie);
        }

        [Fact]
        public void RhythmNarrationCheckRefusesAClipOnNoTrack()
        {
            // An item never inserted into a track and a null item both answer false.
            Assert.False(AudioBeatRuleHelper.IsInNarrationTrack(MusicWithBeats(0, 100)));
            Assert.False(AudioBeatRuleHelper.IsInNarrationTrack(null));
        }

        [Fact]
        public void RhythmReadjustLaysTheClipsOnTheMusicsNewBeatsAsOneUndoStep()
        {
            // The test uses an id of its own so its title does not clash with titles that other
            // tests register.
            const int titleId = 60601;
            EditTitle title = EditingSolution.Manager.AddEditTitle(titleId);
            int previousTitle = EditingSolution.Manager.CurrentTitleId;
            try
            {
                EditingSolution.Manager.CreateAdvMovie(title);
                title.ActiveMode = SelleVan.Movie.Interface.MovieMode.Expert;
                EditingSolution.Manager.CurrentTitleId = titleId;
                Timeline movie = EditingViewSolution.Current.Movie;
                VideoTrack pictures = new VideoTrack();
                AudioTrack musicTrack = new AudioTrack();
                movie.AddTrack(pictures);
                movie.AddTrack(musicTrack);
                // Beats 40 and 100, counted from the music's start at 100, fall at 140 and 200 on
                // the timeline.
                AudioItem music = MusicWithBeats(100, 300, 40, 100);
                musicTrack.Insert(music, TrackOperateMode.Normal);
                ImageItem before = Picture(0, 100);
                ImageItem first = Picture(100, 30);
                ImageItem second = Picture(130, 30);
                // before lies wholly ahead of the music and stays as it is; first and second start
                // at the music's start.
                pictures.Insert(new List<VisualItem> { before, first, second }, -1, TrackOperateMode.Normal);

                SelleVan.Utilities.UndoRedo.History history = EditingViewSolution.Current.History;
                // The step is made and committed first; then its view refresh
                // (EditingViewSolution.OnTimelineChanged) needs WPF, which does not load here.
                Assert.Throws<TypeLoadException>(() => AudioBeatRuleHelper.BeatDetectionReadjust(music));

                // first runs 100 to 140 and second 140 to 200, each ending on a beat, while before
                // keeps 0 and 100.
                Assert.Equal(new long[] { 0, 100, 100, 140, 60 }, new[] { before.StartTime, before.Duration, first.StartTime, second.StartTime, second.Duration });
                Assert.Equal(40, first.Duration);
                // The readjust is committed as one named step: no step is left open, and its undo
                // name is the rhythm one.
                Assert.False(history.IsStarted);
                Assert.Equal("UndoUnit_ReadjustToRhythm", history.UndoName);
                // The step's changes are taken back first; then its view refresh
                // (EditingViewSolution.OnTimelineChanged) needs WPF, which does not load here.
                Assert.Throws<TypeLoadException>(() => history.Undo());
                // Undo gives back the original starts and lengths and the original item order on
                // the track.
                Assert.Equal(new long[] { 100, 30, 130, 30 }, new[] { first.StartTime, first.Duration, second.StartTime, second.Duration });
                Assert.Equal(new[] { before, first, second }, pictures.Items);
                GC.KeepAlive(movie);
            }
            finally
            {
                // Removing the title and restoring the previous current id leaves the shared
                // manager as other tests expect to find it.
                EditingSolution.Manager.RemoveEditTitle(titleId);
                EditingSolution.Manager.CurrentTitleId = previousTitle;
            }
        }

        [Fact]
        public void RhythmReadjustOfMusicOutsideAMovieChangesNothing()
        {
            // This track belongs to no timeline.
            AudioTrack looseTrack = new AudioTrack();
            AudioItem music = MusicWithBeats(0, 300, 40);
            ImageItem picture = Picture(0, 30);
            looseTrack.Insert(new List<VisualItem> { music, picture }, -1, TrackOperateMode.Normal);

            // Neither music on a loose track nor null throws, and the picture keeps its 30 frames.
            AudioBeatRuleHelper.BeatDetectionReadjust(music);
            AudioBeatRuleHelper.BeatDetectionReadjust(null);

            Assert.Equal(30, picture.Duration);
        }

        #endregion

        #region Media library: grouped sort

        /// <summary>
        /// A minimal IGroupItems with a fixed name, colour label and time; the tests set no other
        /// group field.
        /// </summary>
        private sealed class LibraryItem : IGroupItems
        {
            public LibraryItem(string name, LabelType label, DateTime time)
            {
                GroupName = name;
                GroupColorLabel = label;
                GroupTime = time;
            }

            public string GroupName { get; private set; }
            public DateTime GroupTime { get; private set; }
            public long GroupDuration { get; set; }
            public LabelType GroupColorLabel { get; private set; }
            public string GroupAITag { get; set; }
            public string GroupFace { get; set; }
            public string GroupPlace { get; set; }
        }

        [Theory]
        [InlineData(MediaSortDirection.Ascending, MediaSortDirection.Descending, -1)]
        [InlineData(MediaSortDirection.Descending, MediaSortDirection.Ascending, 1)]
        public void LibraryGroupsByColourLabelInTheGroupDirectionOnly(MediaSortDirection groupDirection, MediaSortDirection sortDirection, int expected)
        {
            // Green against Red decides the result in the group direction alone: the names z and
            // a, sorted the other way, do not flip it.
            GroupColorLabelCompare compare = new GroupColorLabelCompare { GroupbyDir = groupDirection, SortbyDir = sortDirection, SortbyMode = SortMode.SortByName };

            Assert.Equal(expected, compare.Compare(new LibraryItem("z", LabelType.Green, DateTime.Today), new LibraryItem("a", LabelType.Red, DateTime.Today)));
        }

        /// <summary>
        /// clip2 comes before clip10 as numbers rather than as text, Descending flips that order,
        /// and names that differ only in case compare equal.
        /// </summary>
        [Theory]
        [InlineData("clip2", "clip10", MediaSortDirection.Ascending, -1)]
        [InlineData("clip2", "clip10", MediaSortDirection.Descending, 1)]
        [InlineData("Beach", "beach", MediaSortDirection.Ascending, 0)]
        public void LibrarySortsNamesInsideALabelGroupInNaturalOrder(string x, string y, MediaSortDirection sortDirection, int expected)
        {
            // Both items share the Red label, so only the name order counts; Math.Sign is taken
            // because only the sign is asserted.
            GroupColorLabelCompare compare = new GroupColorLabelCompare { GroupbyDir = MediaSortDirection.Descending, SortbyDir = sortDirection, SortbyMode = SortMode.SortByName };

            Assert.Equal(expected, Math.Sign(compare.Compare(new LibraryItem(x, LabelType.Red, DateTime.Today), new LibraryItem(y, LabelType.Red, DateTime.Today))));
        }

        [Fact]
        public void LibrarySortsALabelGroupByCreationDayThenByName()
        {
            // The directions keep their defaults; only the mode is set.
            GroupColorLabelCompare compare = new GroupColorLabelCompare { SortbyMode = SortMode.SortByCreateDate };
            LibraryItem monday = new LibraryItem("b", LabelType.Red, new DateTime(2021, 7, 5, 18, 0, 0));
            LibraryItem mondayMorning = new LibraryItem("a", LabelType.Red, new DateTime(2021, 7, 5, 8, 0, 0));
            LibraryItem tuesday = new LibraryItem("a", LabelType.Red, new DateTime(2021, 7, 6));

            Assert.Equal(-1, compare.Compare(monday, tuesday));
            Assert.Equal(1, compare.Compare(tuesday, monday));
            // On the same day, the evening item named b sorts after the morning one named a, so
            // the hour is ignored and the name breaks the tie. A later day sorts after an earlier
            // one whatever the names.
            Assert.Equal(1, compare.Compare(monday, mondayMorning));
        }

        [Theory]
        [InlineData(GroupMode.GroupByYear, 2021, 1, 1, 2021, 12, 31, 0)]
        [InlineData(GroupMode.GroupByMonth, 2021, 7, 1, 2021, 7, 31, 0)]
        [InlineData(GroupMode.GroupByMonth, 2021, 7, 31, 2021, 8, 1, -1)]
        [InlineData(GroupMode.GroupByDate, 2021, 7, 6, 2021, 7, 5, 1)]
        public void LibraryDateGroupsCompareByTheirYearMonthOrDay(GroupMode mode, int y1, int m1, int d1, int y2, int m2, int d2, int expected)
        {
            // Ascending returns the stated sign and Descending its negation. The pairs compare
            // equal within one year or one month, a month's last day sorts before the next month's
            // first, and a day sorts after the day before.
            Assert.Equal(expected, GroupTimeCompare.Compare(new DateTime(y1, m1, d1), new DateTime(y2, m2, d2), mode, MediaSortDirection.Ascending));
            Assert.Equal(-expected, GroupTimeCompare.Compare(new DateTime(y1, m1, d1), new DateTime(y2, m2, d2), mode, MediaSortDirection.Descending));
        }

        [Fact]
        public void LibraryGroupSortAnswersMinusOneForWhatItCannotGroup()
        {
            GroupColorLabelCompare compare = new GroupColorLabelCompare();
            LibraryItem item = new LibraryItem("a", LabelType.Red, DateTime.Today);

            // A value that is not IGroupItems, a null, and the GroupByNone mode each give -1,
            // rather than an exception or 0, even for dates a year apart.
            Assert.Equal(-1, compare.Compare("not media", item));
            Assert.Equal(-1, compare.Compare(item, null));
            Assert.Equal(-1, GroupTimeCompare.Compare(DateTime.Today, DateTime.Today.AddYears(1), GroupMode.GroupByNone, MediaSortDirection.Ascending));
        }

        #endregion

        #region Subtitles: time strings

        [Fact]
        public void SubtitleTimeStringsAreReadAndWrittenAsSrt()
        {
            // The first entry uses the full form: an index, a comma before the milliseconds, CRLF
            // and two text lines. The second has no index, a dot with a shortened fraction and LF
            // only, so .5 reads as 500 ms and .25 as 250 ms.
            const string file = "1\r\n00:00:01,500 --> 00:00:03,000\r\nHello\r\nthere\r\n\r\n"
                + "00:01:02.5 --> 01:00:00.25\nBye\n";

            List<SrtSubtitleEntry> entries = SrtSubtitleParser.Parse(file);

            Assert.Equal(2, entries.Count);
            Assert.Equal(TimeSpan.FromMilliseconds(1500), entries[0].StartTime);
            // The two text lines are joined with a bare LF, whatever the file's line endings.
            Assert.Equal("Hello\nthere", entries[0].Text);
            Assert.Equal(new TimeSpan(0, 0, 1, 2, 500), entries[1].StartTime);
            Assert.Equal(new TimeSpan(0, 1, 0, 0, 250), entries[1].EndTime);
            // The output is renumbered from 1 and uses a comma with three millisecond digits, CRLF
            // lines and a blank line after every entry, the last one included.
            Assert.Equal("1\r\n00:00:01,500 --> 00:00:03,000\r\nHello\r\nthere\r\n\r\n2\r\n00:01:02,500 --> 01:00:00,250\r\nBye\r\n\r\n",
                SrtSubtitleParser.FormatSrt(entries));
        }

        [Fact]
        public void SubtitleTimeStringsCountHoursPastADay()
        {
            List<SrtSubtitleEntry> entries = new List<SrtSubtitleEntry> { new SrtSubtitleEntry(TimeSpan.FromHours(25), TimeSpan.FromHours(25.5), "late") };

            // 25 hours print as 25 rather than rolling over into a day count.
            Assert.Contains("25:00:00,000 --> 25:30:00,000", SrtSubtitleParser.FormatSrt(entries));
        }

        [Theory]
        [InlineData("Hello")]
        [InlineData("1\n00:00:05,000 --> 00:00:04,000\ntoo late\n")]
        [InlineData("00:60:00,000 --> 00:61:00,000\nno such minute\n")]
        [InlineData("00:00:00,000 -> 00:00:01,000\none arrow head\n")]
        [InlineData("\r\n\r\n")]
        public void SubtitleTimeStringsThatAreNoSrtAreRefused(string content)
        {
            // Each case is refused as a whole: plain text, an end before its start, minute 60, a
            // single-headed arrow, and blank lines only.
            Assert.Throws<FormatException>(() => SrtSubtitleParser.Parse(content));
        }

        [Fact]
        public void SubtitleTimeStringsRefuseNoText()
        {
            // Null is an argument error, not a format error.
            Assert.Throws<ArgumentNullException>(() => SrtSubtitleParser.Parse(null));
        }

        #endregion

        #region Key frames: lane positions and audio levels

        [Theory]
        [InlineData(1.0, 30.0, 1L, 22.0)]
        [InlineData(1.0, 34.0, 2L, 44.0)]
        [InlineData(0.5, 38.0, 3L, 33.0)]
        public void KeyFrameClickLandsOnTheNearestFrame(double zoom, double clickX, long expectedFrame, double expectedX)
        {
            // At zoom 1, x 30 rounds to frame 1, whose x is 22, and x 34 rounds to frame 2 at 44.
            // At zoom 0.5 frames are half as wide, so x 38 lands on frame 3 at 33.
            Assert.Equal(expectedFrame, TimeLineConstant.ConvertUIWidthToTime(zoom, clickX));
            Assert.Equal(expectedX, TimeLineConstant.GetRoundUIWidthFromUIWidth(zoom, clickX), 6);
        }

        [Theory]
        [InlineData(-20.0, 100.0, 5.0)]
        public void KeyFrameAudioLevelTurnsDecibelsIntoHeight(double db, double trackRange, double expectedHeight)
        {
            // A level of -20 dB on a track 100 high gives a height of 5.
            Assert.Equal(expectedHeight, TimeLineConstant.AudioLevelToDouble(db, trackRange), 6);
        }

        [Theory]
        [InlineData(5.0, 100.0, -20.0)]
        [InlineData(100.0, 100.0, 6.0)]
        [InlineData(50.0, 0.0, 0.0)]
        public void KeyFrameAudioLevelTurnsHeightIntoDecibelsUpToSixAbove(double height, double trackRange, double expectedDb)
        {
            // This is the inverse of the test above: height 5 of 100 is -20 dB, the full height
            // tops out at +6 dB, and a zero range gives 0 dB rather than an error or infinity.
            Assert.Equal(expectedDb, TimeLineConstant.DoubleToAudioLevel(height, trackRange), 6);
        }

        #endregion

        #region Licence: limited features stay refused

        [Fact]
        public void TimelineSettingsOfferNoSurroundAudioWithoutALicence()
        {
            // A Blu-ray title without a licence is offered stereo alone, and the surround formats
            // stay refused.
            Assert.Equal(new[] { OptionsAudioFormat.Stereo }, FormatOptions.GetAllValidAudioFormats(new TitleOptions { MovieType = OptionsMovieType.BluRay }));
        }

        #endregion

        #region Preview and playback: player positions

        [Theory]
        [InlineData(1L, 29.97, 333667L)]
        public void SamplePlayerSeeksToTheEngineTimeOfAFrame(long frame, double frameRate, long expectedTime)
        {
            // One frame at 29.97 fps is 10,000,000 / 29.97, rounded to 333667, and converting that
            // back gives frame 1 again.
            Assert.Equal(expectedTime, SelleVan.EditingUI.TimelineHelper.FrameCountToDuration(frame, frameRate));
            Assert.Equal(frame, SelleVan.EditingUI.TimelineHelper.DurationToFrameCount(expectedTime, frameRate));
        }

        [Theory]
        [InlineData(0.0)]
        public void SamplePlayerWithoutAFrameRateStaysAtTheStart(double frameRate)
        {
            // A frame rate of 0 gives 0 in both directions rather than throwing.
            Assert.Equal(0L, SelleVan.EditingUI.TimelineHelper.FrameCountToDuration(30, frameRate));
            Assert.Equal(0L, SelleVan.EditingUI.TimelineHelper.DurationToFrameCount(10000000L, frameRate));
        }

        #endregion
    }
}
