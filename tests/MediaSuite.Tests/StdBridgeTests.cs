/*
 * Checks InteropHelper's conversions between the native core's editing structs and the editor's
 * title kinds and movie options, in both directions. Each unsafe test allocates the struct with
 * Marshal.AllocHGlobal, gives it a known starting value, runs a conversion and frees the memory in
 * a finally block. Where a test writes the movie name, that name's buffer is released with
 * FreeString before the struct's own memory.
 */
using System;
using System.Runtime.InteropServices;
using SelleVan.Common;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// std (010), the managed half of the native core's bridge: the editing title's kind and movie
    /// options cross between the core's structs (EditingTitleType, EditingOptions with its
    /// std::wstring name) and the editor's TitleType/TitleOptions through InteropHelper. The structs
    /// sit in unmanaged memory as the core's would.
    /// </summary>
    public class StdBridgeTests
    {
        /// <summary>
        /// The third row passes a number that is not a named member of the core enum, and it is
        /// expected to come out as an audio title.
        /// </summary>
        [Theory]
        [InlineData(EditingTitleType.EDITING_TITLE_TYPE_FREE_EDIT, TitleType.TITLE_TYPE_MOVIE)]
        [InlineData(EditingTitleType.EDITING_TITLE_TYPE_NORMAL, TitleType.TITLE_TYPE_PHOTO)]
        [InlineData((EditingTitleType)42, TitleType.TITLE_TYPE_AUDIO)]
        public void EditingTitleType_FromCore_MapsToEditorTitleType_UnknownIsAudio(EditingTitleType native, TitleType expected)
        {
            Assert.Equal(expected, InteropHelper.TransEditingTitleType(native));
        }

        [Theory]
        [InlineData(TitleType.TITLE_TYPE_MOVIE, EditingTitleType.EDITING_TITLE_TYPE_FREE_EDIT)]
        [InlineData(TitleType.TITLE_TYPE_PHOTO, EditingTitleType.EDITING_TITLE_TYPE_NORMAL)]
        [InlineData(TitleType.SingleVideo, EditingTitleType.EDITING_TITLE_TYPE_PURE_AUDIO)]
        public unsafe void EditorTitleType_ToCore_MapsBack_OthersBecomePureAudio(TitleType type, EditingTitleType expected)
        {
            // AllocHGlobal memory is not initialised, so a known value is written first. That
            // value differs from the expected one in two of the rows, so a conversion that did
            // nothing would fail the check.
            EditingTitleType* native = (EditingTitleType*)Marshal.AllocHGlobal(sizeof(EditingTitleType));
            try
            {
                *native = EditingTitleType.EDITING_TITLE_TYPE_FREE_EDIT;
                InteropHelper.TransTimelineTitleType(type, native);
                Assert.Equal(expected, *native);
                // Known kinds survive the trip back.
                if (type != TitleType.SingleVideo)
                {
                    Assert.Equal(type, InteropHelper.TransEditingTitleType(*native));
                }
            }
            finally
            {
                Marshal.FreeHGlobal((IntPtr)native);
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("Holiday")]          // 7 characters: the last name that fits inline
        [InlineData("Holidays")]         // 8 characters: the first that needs the heap buffer
        public unsafe void MovieOptions_CrossToCoreAndBack_KeepNameAndFormats(string movieName)
        {
            TitleOptions options = new TitleOptions
            {
                MovieName = movieName,
                MovieType = OptionsMovieType.DVDVideo,
                Resolution = (OptionsResolution)3,
                FrameRate = (OptionsFrameRate)2,
                VideoMode = (OptionsVideoMode)1,
                AspectRatio = (OptionsAspectRatio)2,
                SampleRate = (OptionsSampleRate)1,
                AudioFormat = (OptionsAudioFormat)99,   // no such member: kept as the number
            };

            // The struct is reset with new EditingOptions() before the conversion, so its name
            // starts out empty rather than as leftover memory.
            EditingOptions* native = (EditingOptions*)Marshal.AllocHGlobal(sizeof(EditingOptions));
            try
            {
                *native = new EditingOptions();
                InteropHelper.TransTimelineOptions(options, native);

                // Size must equal the character count. Capacity must reach 8 for long names and
                // stay below 8 for short ones, so both storage paths are checked.
                Assert.Equal(movieName.Length, native->MovieName.Size);
                Assert.Equal(movieName.Length >= 8, native->MovieName.Capacity >= 8);
                Assert.Equal((int)OptionsMovieType.DVDVideo, native->MovieType);

                TitleOptions back = new TitleOptions();
                // The reverse conversion fills a fresh TitleOptions, so every value checked below
                // must have crossed back through the struct.
                InteropHelper.TransEditingOptions(native, back);

                Assert.Equal(movieName, back.MovieName);
                Assert.Equal(options.MovieType, back.MovieType);
                Assert.Equal(options.Resolution, back.Resolution);
                Assert.Equal(options.FrameRate, back.FrameRate);
                Assert.Equal(options.VideoMode, back.VideoMode);
                Assert.Equal(options.AspectRatio, back.AspectRatio);
                Assert.Equal(options.SampleRate, back.SampleRate);
                Assert.Equal(99, (int)back.AudioFormat);
            }
            finally
            {
                // The name's buffer pointer lives inside the struct, so it has to be freed while
                // the struct memory is still valid.
                InteropHelper.FreeString(&native->MovieName);
                Marshal.FreeHGlobal((IntPtr)native);
            }
        }

        [Fact]
        public unsafe void MovieOptions_NullOnEitherSide_LeavesTheOtherUntouched()
        {
            EditingOptions* native = (EditingOptions*)Marshal.AllocHGlobal(sizeof(EditingOptions));
            try
            {
                *native = new EditingOptions();
                native->MovieType = 5;
                native->AudioFormat = 7;

                // With null on either side, neither call may write anything: the preset numbers
                // stay as they are and the name stays empty.
                InteropHelper.TransTimelineOptions(null, native);
                InteropHelper.TransEditingOptions(native, null);

                Assert.Equal(5, native->MovieType);
                Assert.Equal(7, native->AudioFormat);
                Assert.Equal(0, native->MovieName.Size);
            }
            finally
            {
                Marshal.FreeHGlobal((IntPtr)native);
            }
        }
    }
}
