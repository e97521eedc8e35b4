/*
 * Exercises small helpers behind the library's column sorting, the tag search, storyboard sizing
 * and the timeline's position checks. Each test feeds its inputs directly and compares the result
 * with an expected value. No test shares state with another, so the tests can run in any order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.EditingUI;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The editor (001), areas 1-2, in the parts that load without WPF: the sort rules of the media
    /// library's list columns (numbers and flags, in both directions), the tag suggestions of the library search, and the rounding-tolerant
    /// comparison the timeline's magnet and zoom arithmetic rests on. The edit view, the timeline,
    /// the easy mode and the library view models derive from WPF types and do not load here.
    /// </summary>
    public class EditorTests
    {
        #region Media library: sorting the list columns

        /// <summary>
        /// A null direction sorts ascending, so 5 before 7 gives −1. Descending reverses that, and
        /// equal values give 0 in either direction.
        /// </summary>
        [Theory]
        [InlineData(5L, 7L, null, -1)]
        [InlineData(5L, 7L, ListSortDirection.Descending, 1)]
        [InlineData(6L, 6L, ListSortDirection.Descending, 0)]
        public void LibrarySortsNumberColumnsInTheChosenDirectionAscendingByDefault(long x, long y, ListSortDirection? direction, int expected)
        {
            Assert.Equal(expected, LongCompare.Compare(x, y, direction));
        }

        /// <summary>
        /// With the MediaSortDirection overload, 20 against 10 ascending gives 1, and 10 against 20
        /// descending also gives 1.
        /// </summary>
        [Theory]
        [InlineData(20L, 10L, MediaSortDirection.Ascending, 1)]
        [InlineData(10L, 20L, MediaSortDirection.Descending, 1)]
        [InlineData(20L, 20L, MediaSortDirection.Descending, 0)]
        public void LibrarySortsNumberColumnsByTheMediaSortDirection(long x, long y, MediaSortDirection direction, int expected)
        {
            Assert.Equal(expected, LongCompare.Compare(x, y, direction));
        }

        /// <summary>
        /// Ascending puts false before true, descending reverses that, and equal flags give 0.
        /// </summary>
        [Theory]
        [InlineData(false, true, ListSortDirection.Ascending, -1)]
        [InlineData(true, false, ListSortDirection.Ascending, 1)]
        [InlineData(false, true, ListSortDirection.Descending, 1)]
        [InlineData(true, true, ListSortDirection.Descending, 0)]
        public void LibrarySortsFlagColumnsFalseFirstUnlessDescending(bool x, bool y, ListSortDirection direction, int expected)
        {
            Assert.Equal(expected, BoolCompare.Compare(x, y, direction));
        }

        #endregion

        #region Media library: tag suggestions

        [Fact]
        public void TagSuggestionWithoutKeywordsIsFoundByItsName()
        {
            // With null keywords, the entry's name becomes its only keyword, so the tag is still
            // found by typing its name.
            var entry = new AutoSuggestionEntry("Birthday", null);

            Assert.Equal(new[] { "Birthday" }, entry.KeywordStrings);
        }

        #endregion

        #region Easy mode: storyboard slots

        /// <summary>
        /// 31 frames at 29.97 is about 1.03 seconds, so it counts as longer. 25 frames at 25 is
        /// exactly one second and doesn't count, so the comparison is strict.
        /// </summary>
        [Theory]
        [InlineData(29.97, 31L, true)]
        [InlineData(25.0, 25L, false)]
        public void StoryboardWidensOnlyClipsLongerThanOneSecond(double frameRate, long frames, bool expected)
        {
            Assert.Equal(expected, EasyModeConstant.IsLargerThanOneSecond(frameRate, frames));
        }

        /// <summary>
        /// Seconds are whole and truncated: 59 frames at 30 is 1.97 seconds and counts as 1, while
        /// 60 frames counts as 2.
        /// </summary>
        [Theory]
        [InlineData(30.0, 59L, 1L)]
        [InlineData(30.0, 60L, 2L)]
        public void StoryboardCountsWholeSecondsOfAClip(double frameRate, long frames, long expectedSeconds)
        {
            Assert.Equal(expectedSeconds, EasyModeConstant.GetSecondsByFrames(frameRate, frames));
        }

        [Fact]
        public void StoryboardSlotAddsTheTransitionGapAndMarginToTheClip()
        {
            Assert.Equal(100.0 + EasyModeConstant.TRANSITION_WIDTH + EasyModeConstant.EASYMODE_ITEM_MARGIN,
                EasyModeConstant.GetNoEasyItemUIWidth(100.0));
        }

        /// <summary>
        /// A 300-pixel storyboard gives a 186-pixel slot, and a zero-height storyboard gives a
        /// zero-height slot.
        /// </summary>
        [Theory]
        [InlineData(300.0, 186.0)]
        [InlineData(0.0, 0.0)]
        public void StoryboardSlotHeightFollowsTheStoryboardHeight(double storyboardHeight, double expected)
        {
            Assert.Equal(expected, EasyModeConstant.GetNoEasyItemUIHeight(storyboardHeight));
        }

        #endregion

        #region Timeline: positions compared within rounding

        /// <summary>
        /// 0.1 + 0.2 is 0.30000000000000004 as a double, so == against 0.3 fails, yet AreClose
        /// counts the two as equal. A 0.001 gap is beyond the tolerance.
        /// </summary>
        [Theory]
        [InlineData(0.1 + 0.2, 0.3, true)]
        [InlineData(100.0, 100.001, false)]
        public void TimelinePositionsCountAsEqualWithinRoundingError(double a, double b, bool expected)
        {
            Assert.Equal(expected, a.AreClose(b));
        }

        /// <summary>
        /// NaN and positive infinity are both flagged, while a finite value such as 42.5 is not.
        /// </summary>
        [Theory]
        [InlineData(double.NaN, true)]
        [InlineData(double.PositiveInfinity, true)]
        [InlineData(42.5, false)]
        public void TimelineRejectsPositionsThatAreNotNumbers(double value, bool expected)
        {
            Assert.Equal(expected, value.IsInfinityOrNaN());
        }

        #endregion
    }
}
