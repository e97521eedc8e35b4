/*
 * Checks the arithmetic behind the editor's rotation, pre-trim and speech panels by calling each
 * helper with fixed inputs and comparing the results with worked values. Angles are checked in
 * both directions. The pre-trim tests tie frames, pixels and zoom together at twenty-two pixels a
 * frame. Each speech test makes its own SpeechRecognitionRunner, so no run state carries from one
 * case to another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleVan.EditingUI;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The editor (001), areas 3-7, in the parts that load without WPF: the angle arithmetic of the
    /// rotation and tilt-shift properties (key frames store radians, the sliders show degrees), the
    /// frame and pixel arithmetic of the pre-trim bar, the speech recognition runner's rules
    /// (progress band, retry without a run, cancel) with its language lists. The dialogs, players, previews, converters and settings pages
    /// are WPF types and do not load here.
    /// </summary>
    public class EditorEffectsTests
    {
        #region Effects and properties: angles

        /// <summary>
        /// 3π is 540 degrees, which wraps to 180, and −5π/2 is −450 degrees, which wraps up to 270,
        /// so the shown angle always lands between 0 and 360 and is never negative.
        /// </summary>
        [Theory]
        [InlineData(Math.PI / 2, 90.0)]
        [InlineData(3 * Math.PI, 180.0)]
        [InlineData(-5 * Math.PI / 2, 270.0)]
        public void RotationPropertyShowsEngineRadiansAsDegreesWithinOneTurn(double radian, double expectedDegrees)
        {
            Assert.Equal(expectedDegrees, AnglePropertyHelper.ConvertToUIAngle(radian), 6);
        }

        /// <summary>
        /// −270 degrees points the same way as 90, so it is stored as π/2, and 720 degrees is two
        /// whole turns, so it comes back as 0.
        /// </summary>
        [Theory]
        [InlineData(180.0, Math.PI)]
        [InlineData(-270.0, Math.PI / 2)]
        [InlineData(720.0, 0.0)]
        public void RotationPropertyStoresSliderDegreesAsRadiansBetweenMinusPiAndPi(double degrees, double expectedRadian)
        {
            Assert.Equal(expectedRadian, AnglePropertyHelper.ConvertToEERadian(degrees), 6);
        }

        #endregion

        #region Tools: pre-trim bar

        /// <summary>
        /// At zoom 0.5 each frame takes 11 pixels, so 100 frames draw 1100 pixels.
        /// </summary>
        [Theory]
        [InlineData(0.5, 100L, 1100.0)]
        public void PreTrimBarDrawsTwentyTwoPixelsAFrameAtZoomOne(double zoom, long frames, double expectedWidth)
        {
            Assert.Equal(expectedWidth, PreTrimConstant.ConvertTimeToUIWidth(zoom, frames), 6);
        }

        /// <summary>
        /// At zoom 1, 230 pixels is 10.45 frames and 234 pixels is 10.64 frames, so expecting 10
        /// and 11 shows that a click rounds to the nearest frame rather than truncating.
        /// </summary>
        [Theory]
        [InlineData(1.0, 230.0, 10L)]
        [InlineData(1.0, 234.0, 11L)]
        [InlineData(0.5, 1100.0, 100L)]
        public void PreTrimBarTurnsAClickIntoTheNearestFrame(double zoom, double width, long expectedFrame)
        {
            Assert.Equal(expectedFrame, PreTrimConstant.ConvertUIWidthToTime(zoom, width));
        }

        [Fact]
        public void PreTrimBarZoomFitsAllFramesAndOneSecondFillsTheMaximum()
        {
            // At the minimum zoom, 1000 frames fit in 514 pixels. The maximum zoom is 1 because 30
            // frames at 22 pixels each is exactly 660 pixels.
            Assert.Equal(514.0 / (1000 * 22), PreTrimConstant.ComputeMinZoom(1000, 514), 9);
            Assert.Equal(1.0, PreTrimConstant.ComputeMaxZoom(30, 660), 9);
        }

        /// <summary>
        /// At 30 frames a second, the test expects 900 frames to be widened to 1000, while zero
        /// stays zero.
        /// </summary>
        [Theory]
        [InlineData(900L, 1000L)]
        [InlineData(0L, 0L)]
        public void PreTrimScrollRangeIsWidenedButNeverShrunk(long time, long expected)
        {
            Assert.Equal(expected, PreTrimConstant.GetScrollViewerTime(time, 30));
        }

        [Fact]
        public void PreTrimMinimumLengthIsSixHundredOneSecondsAtTheRoundedUpRate()
        {
            // 29.97 rounds up to 30, and 30 × 601 seconds gives 18030 frames.
            Assert.Equal(18030L, PreTrimConstant.GetMinTime(29.97));
        }

        /// <summary>
        /// 1920 and 1080 share 120, which leaves 16:9. A zero width returns the height, because the
        /// greatest common divisor of 0 and n is n.
        /// </summary>
        [Theory]
        [InlineData(1920, 1080, 120)]
        [InlineData(0, 576, 576)]
        public void PreTrimAspectRatioIsReducedByTheGreatestCommonDivisor(int width, int height, int expected)
        {
            Assert.Equal(expected, PreTrimConstant.CalMaxDivisor(width, height));
        }

        #endregion

        #region Subtitles and speech

        [Fact]
        public void SpeechRetryWithoutARunReportsFailed()
        {
            var runner = new SpeechRecognitionRunner();

            // GetResult blocks on the task so the test stays synchronous. A retry with no earlier
            // run must complete as Failed with no entries rather than throw.
            SpeechRecognitionResult result = runner.RetryAsync().GetAwaiter().GetResult();

            Assert.Equal(SpeechResultKind.Failed, result.Kind);
            Assert.Empty(result.Entries);
        }

        /// <summary>
        /// Reports outside the range are clamped to the nearest end, and the one-element
        /// expectation checks that each report raises ProgressChanged exactly once.
        /// </summary>
        [Theory]
        [InlineData(-5, 0)]
        [InlineData(20, 20)]
        [InlineData(150, 100)]
        public void SpeechProgressIsKeptBetweenZeroAndHundred(int reported, int expected)
        {
            var runner = new SpeechRecognitionRunner();
            var seen = new List<int>();
            runner.ProgressChanged += (sender, value) => seen.Add(value);

            runner.ReportProgress(reported);

            Assert.Equal(new[] { expected }, seen);
        }

        [Fact]
        public void SpeechCancelBeforeARunDoesNothing()
        {
            var runner = new SpeechRecognitionRunner();
            runner.Cancel();
            Assert.Equal(SpeechResultKind.Failed, runner.RetryAsync().GetAwaiter().GetResult().Kind);
        }

        [Fact]
        public void SpeechTranslationLanguagesAreAFreshListWithDistinctCodes()
        {
            List<SpeechLanguageOption> first = SpeechRecognitionLanguages.GetTranslateLanguages();
            List<SpeechLanguageOption> second = SpeechRecognitionLanguages.GetTranslateLanguages();

            // Clearing the first list must leave the second one full, so each call has to build a
            // new list.
            first.Clear();

            Assert.NotEmpty(second);
            Assert.Equal(second.Count, second.Select(o => o.Code).Distinct().Count());
            Assert.DoesNotContain(second, o => o.Code == "auto");
        }

        #endregion

        #region Media description values back to the editor's enums (VMDTypeExtensions)

        [Theory]
        [InlineData(16, 9, SelleVan.Common.AspectRatio.AR_16_9)]
        [InlineData(5, 4, SelleVan.Common.AspectRatio.Custom)]
        public void ToAspectRatio_MapsKnownRatiosAndCallsTheRestCustom(int width, int height, SelleVan.Common.AspectRatio expected)
        {
            // A ratio with no named value, such as 5:4, becomes Custom rather than Unknown.
            Assert.Equal(expected, SelleVan.Common.VMDAspectRatio.FromInt(width, height).ToAspectRatio());
        }

        [Fact]
        public void ToAspectRatio_ZeroSideIsUnknown()
        {
            // A default VMDAspectRatio and one with a zero height both map to Unknown.
            Assert.Equal(SelleVan.Common.AspectRatio.Unknown, new SelleVan.Common.VMDAspectRatio().ToAspectRatio());
            Assert.Equal(SelleVan.Common.AspectRatio.Unknown, SelleVan.Common.VMDAspectRatio.FromInt(16, 0).ToAspectRatio());
        }

        #endregion
    }
}
