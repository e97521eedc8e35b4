using System;
using System.IO;
using System.Runtime.InteropServices;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.EditingUI;
using SelleVan.Movie.Interface;
using SelleVan.MovieOption.Interface;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// Jobs that broke where a value was set under one enum name and read under another: a title
    /// the core describes by its numbers reaching the settings' rules, a picture, an audio
    /// file and a video becoming their clips while a text file is refused, and the tool change
    /// handing the tool button's value on as the edit tool. (TrackViewModel.QueryCanDrop, the drop
    /// zone, TimelineEventHelper, Recode's ThreadedPathScanner and MediaContentJobVM derive from or
    /// reach for WPF types and do not load here.)
    /// </summary>
    [Collection("EditingTitles")]
    public class EnumJoinTests
    {
        /// <summary>
        /// The core hands in a PAL title at 16:9 by its numbers (InteropHelper keeps them as they
        /// are): the settings' H.264 rule gives its 720x576 picture the widescreen PAL pixel aspect.
        /// (The captions themselves come from Strings, a WPF resource dictionary that does not load
        /// here.)
        /// </summary>
        [Fact]
        public unsafe void TitleFromCore_PalWidescreenGetsItsPixelAspect()
        {
            EditingOptions* native = (EditingOptions*)Marshal.AllocHGlobal(sizeof(EditingOptions));
            try
            {
                *native = new EditingOptions();
                native->MovieType = 4;      // Type_DVDVideo
                native->VideoMode = 1;      // VideoMode_PAL
                native->Resolution = 5;     // Res_720_576
                native->AspectRatio = 2;    // Aspect_16_9
                TitleOptions options = new TitleOptions();
                InteropHelper.TransEditingOptions(native, options);

                double par;
                Assert.True(FormatOptions.TryGetPAR(options.VideoMode, options.AspectRatio, 720, 576, out par));
                Assert.Equal(16.0 / 11, par);
            }
            finally
            {
                Marshal.FreeHGlobal((IntPtr)native);
            }
        }

        /// <summary>
        /// Files added to the open movie: the library's asset of a picture is of the kind that makes a
        /// picture clip (making it reads the picture length from the configuration, a WPF type that
        /// doesn't load here), of an audio file an audio clip, of a video a video clip; a text file is
        /// no media and gives no asset.
        /// </summary>
        [Fact]
        public void AddMedia_PictureAudioAndVideoMakeTheirClips_TextFileIsRefused()
        {
            string folder = Path.Combine(Path.GetTempPath(), "enum-join-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            const int titleId = 71201;
            EditTitle title = EditingSolution.Manager.AddEditTitle(titleId);
            int previousTitle = EditingSolution.Manager.CurrentTitleId;
            try
            {
                EditingSolution.Manager.CreateAdvMovie(title);
                title.ActiveMode = MovieMode.Expert;
                EditingSolution.Manager.CurrentTitleId = titleId;
                EditingSolution.Manager.SetMovieSetting(new MovieSetting { FrameRate = VMDFrameRate.FromDouble(30) });

                AssetId picture = LibraryHelper.GetMediaAssetSwiftly(Touch(folder, "beach.jpg"));
                VisualItem song = SelleVan.EditingUI.TimelineHelper.CreateVisualItemFromAssetID(LibraryHelper.GetMediaAssetSwiftly(Touch(folder, "song.mp3")));
                VisualItem video = SelleVan.EditingUI.TimelineHelper.CreateVisualItemFromAssetID(LibraryHelper.GetMediaAssetSwiftly(Touch(folder, "party.mp4")));

                Assert.Equal(AssetType.Image, picture.Type);
                Assert.IsType<AudioItem>(song);
                Assert.IsType<VideoItem>(video);
                Assert.Equal(ItemType.Video, video.ItemType);
                Assert.Null(LibraryHelper.GetMediaAssetSwiftly(Touch(folder, "notes.txt")));
            }
            finally
            {
                EditingSolution.Manager.RemoveEditTitle(titleId);
                EditingSolution.Manager.CurrentTitleId = previousTitle;
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The C key sets the cut tool: TimelineEventHelper hands the tool group's old and new
        /// values (boxed ToolButtonValue) on as EditToolType, where the cut tool is the split tool
        /// whose previews the frame preview clears when it is left.
        /// </summary>
        [Fact]
        public void ToolChange_ToolButtonValueIsHandedOnAsTheEditTool()
        {
            object oldValue = ToolButtonValue.Texture;
            object newValue = ToolButtonValue.Cutter;

            // As TimelineEventHelper.OnSelectedToolChanged unboxes them for MovieEditToolChangedEvent.
            EditToolType oldTool = (EditToolType)oldValue;
            EditToolType newTool = (EditToolType)newValue;

            Assert.Equal(EditToolType.None, oldTool & EditToolType.SplitVideo);
            Assert.Equal(EditToolType.SplitVideo, newTool & EditToolType.SplitVideo);
        }

        private static string Touch(string folder, string name)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, string.Empty);
            return path;
        }
    }
}
