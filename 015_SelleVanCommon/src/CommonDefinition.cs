using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace SelleVan.Common
{
    /// <summary>
    /// format of saved picture
    /// </summary>
    public enum SavedPictureFormat
    {
        /// <summary>
        /// unknown format
        /// </summary>
        Unknown,
        /// <summary>
        /// GIF format
        /// </summary>
        Gif,
        /// <summary>
        /// TIF format
        /// </summary>
        Tif,
        /// <summary>
        /// BMP format
        /// </summary>
        Bmp,
        /// <summary>
        /// JPG format
        /// </summary>
        Jpg,
        /// <summary>
        /// PNG format
        /// </summary>
        Png,
        /// <summary>
        /// PPM format
        /// </summary>
        Ppm,
        // Names the snapshot writer uses for the formats above.
        BMP = Bmp,
        GIF = Gif,
        JPG = Jpg,
        PNG = Png,
        TIF = Tif,
    }

    /// <summary>
    /// video resolutions of OptionsParameters
    /// </summary>
    public enum OptionsResolution
    {
        /// <summary>
        /// unknown
        /// </summary>
        Res_Unknown = 0,   
        /// <summary>
        /// 352 * 288, PAL/SECAM VCD
        /// </summary>
        Res_352_288 = 1,   
        /// <summary>
        /// 352 * 576, PAL VCD
        /// </summary>
        Res_352_576 = 2,   
        /// <summary>
        /// 480 * 576, PAL SVCD
        /// </summary>
        Res_480_576 = 3,   
        /// <summary>
        /// 704 * 576, PAL DVD
        /// </summary>
        Res_704_576 = 4,   
        /// <summary>
        /// 720 * 576, PAL DVD
        /// </summary>
        Res_720_576 = 5,   
        /// <summary>
        /// A/R, Automatic determine
        /// </summary>
        Res_Automatic = 6, 
        /// <summary>
        /// 544 * 576
        /// </summary>
        Res_544_576 = 7,
        /// <summary>
        /// 1920 * 1080
        /// </summary>
        Res_1920_1080 = 8,
        /// <summary>
        /// 1440 * 1080
        /// </summary>
        Res_1440_1080 = 9,
        /// <summary>
        /// 1280 * 720
        /// </summary>
        Res_1280_720 = 10,
        /// <summary>
        /// 1280 * 1080
        /// </summary>
        Res_1280_1080 = 11,
        /// <summary>
        /// 960 * 1080
        /// </summary>
        Res_960_1080 = 12,
       /// <summary>
        /// 3840 * 2160
        /// </summary>
        Res_3840_2160=13,
        /// <summary>
        /// 4096 * 2048
        /// </summary>
        Res_4096_2048=14,
        /// <summary>
        /// 4096 * 2160
        /// </summary>
        Res_4096_2160=15,
        /// <summary>
        /// 4096 * 2304
        /// </summary>
        Res_4096_2304=16,
        // Names the settings use for the sizes above (the core hands in the numbers above): the
        // D1 fractions (1/4 = 352x288, 1/2 = 352x576, 2/3 = 480x576) and the HD sizes as the
        // format converter pairs them (1080p = 1440x1080, 1080i = 1920x1080).
        Resolution_704_576 = Res_704_576,
        Resolution_720_576 = Res_720_576,
        Resolution_720x576 = Res_720_576,
        ResolutionStandard = Res_720_576,
        Video_1 = Res_720_576,
        Resolution_1_4 = Res_352_288,
        Commercial_1_1 = Res_352_288,
        Resolution_1_2 = Res_352_576,
        Commercial_1_2 = Res_352_576,
        Resolution_2_3 = Res_480_576,
        Commercial_1_3 = Res_480_576,
        Resolution_1280x720 = Res_1280_720,
        Resolution_BasicHD = Res_1280_720,
        ResolutionHD720p = Res_1280_720,
        Resolution_1440x1080 = Res_1440_1080,
        Resolution_NormalHD = Res_1440_1080,
        ResolutionHD1080p = Res_1440_1080,
        Resolution_1920x1080 = Res_1920_1080,
        Resolution_FullHD = Res_1920_1080,
        ResolutionHD1080i = Res_1920_1080,
        Resolution_3840x2160 = Res_3840_2160,
        ResolutionUHD_4K = Res_3840_2160,
        Resolution_4096x2048 = Res_4096_2048,
        ResolutionCinemaHDui7 = Res_4096_2048,
        Resolution_4096x2160 = Res_4096_2160,
        ResolutionCinemaHDui8 = Res_4096_2160,
        Resolution_4096x2304 = Res_4096_2304,
        ResolutionCinemaHDui9 = Res_4096_2304,
        // Sizes of their own: the square-pixel and DV presets, and a size no preset names.
        Commercial_1_4 = 21,
        DV25_1_4 = 22,
        DV50 = 23,
        DV50_1_4 = 24,
        Resolution_NoneComputerAspectRatio = 49,
        Video_1_4 = 52,
    }
    /// <summary>
    /// options sample rate
    /// </summary>
    public enum OptionsSampleRate
    {
        /// <summary>
        /// Zero, so a default-initialized field reads as unknown. The numbers are option codes, not
        /// rates: SampleRate_44 is 2 and means 44,100 Hz. Map through the member, not by arithmetic
        /// on its value.
        /// </summary>
        SampleRate_Unknown = 0,   
        /// <summary>
        ///  32 KHz
        /// </summary>
        SampleRate_32 = 1,
        /// <summary>
        ///  44.1 KHz
        /// </summary>
        SampleRate_44 = 2,
        /// <summary>
        ///  48 KHz
        /// </summary>
        SampleRate_48 = 3,
    } 
    /// <summary>
    /// option video mode
    /// </summary>
    public enum OptionsVideoMode
    {
        /// <summary>
        /// unkown
        /// </summary>
        VideoMode_Unknown = 0,
        /// <summary>
        /// PAL
        /// </summary>
        VideoMode_PAL = 1,
        /// <summary>
        /// NTSC
        /// </summary>
        VideoMode_NTSC = 2,
        /// <summary>
        /// locale
        /// </summary>
        VideoMode_Locale = 3,
        /// <summary>
        /// automatic determine
        /// </summary>
        VideoMode_Automatic = 4,
        /// <summary>
        /// custom
        /// </summary>
        VideoMode_Custom = 5,
        /// <summary>
        /// SECAM
        /// </summary>
        VideoMode_SECAM= 6,
        // Names the settings use for the modes above (the core hands in the numbers above).
        PAL = VideoMode_PAL,
        NTSC = VideoMode_NTSC,
        // The mode of a title that is neither PAL nor NTSC.
        HDMI = 7,
    }
    /// <summary>
    /// Supported project type
    /// </summary>
    public enum ProjectType
    {
        /// <summary>
        /// undefined
        /// </summary>
        Type_Undefined      = 0,
        /// <summary>
        /// audio CD
        /// </summary>
        Type_AudioCD	= 1,
        /// <summary>
        /// VCD
        /// </summary>
        Type_VCD	= 2,
        /// <summary>
        /// SVCD
        /// </summary>
        Type_SVCD	= 3,
        /// <summary>
        /// common DVD
        /// </summary>
        Type_DVDVideo	= 4,
        /// <summary>
        /// DVD+RW PVR
        /// </summary>
        Type_DVDPVRVideo	= 5,
        /// <summary>
        /// mini DVD
        /// </summary>
        Type_MiniDVD      = 6,
        /// <summary>
        /// high definition burn
        /// </summary>
        Type_HDBurn		= 7,
        /// <summary>
        /// DVD-R/RW Multi-Year
        /// </summary>
        Type_DVDMVRVideo = 8,
        /// <summary>
        /// movie type disc
        /// </summary>
        Type_Movie		= 9,
        /// <summary>
        /// DVD-R/RWVari-Length video
        /// </summary>
        Type_DVDVFRVideo = 10,
        /// <summary>
        /// bluray movie
        /// </summary>
        Type_BDMV			= 11,
        /// <summary>
        /// bluray recording
        /// </summary>
        Type_BDAV			= 12,
        /// <summary>
        /// HD DVD movie
        /// </summary>
        Type_HDDVDVideo	= 13,
        /// <summary>
        /// AVCHD
        /// </summary>
        Type_AVCHD = 14,
        /// <summary>
        /// HD DVD VR
        /// </summary>
        Type_HDDVDVR = 15,

    //	Last
        /// <summary>
        /// Type_DVD3X
        /// </summary>
        Type_DVD3X
    };

    /// <summary>
    /// video format of the sample
    /// </summary>
    public enum SampleFormat
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknow,
        /// <summary>
        /// NTSC
        /// </summary>
        NTSC,
        /// <summary>
        /// PAL
        /// </summary>
        PAL,
        /// <summary>
        /// SECAM
        /// </summary>
        SECAM,
        /// <summary>
        /// custom
        /// </summary>
        CUSTOM,
        // Names the settings use for the formats above.
        Unknown = Unknow,
        Custom = CUSTOM,
        CustomFormat = CUSTOM,
        // Formats of their own: a title neither PAL nor NTSC, and both.
        MPEG4 = 7,
        PAL_NTSC = 8,
    }
    
    /// <summary>
    /// view mode of the photo/gallery/itemview/selectview/localview
    /// </summary>
    public enum ViewMode
    {
        /// <summary>
        /// any unknown type
        /// </summary>
        Unknown,
        /// <summary>
        /// the mode which cell shows a thumbnail and the name/time/duration of the photo
        /// </summary>
        ThumbnailMode,
        /// <summary>
        /// the mode which cell shows a thumbnail and the name of of the USER's account
        /// </summary>
        SmallThumbnailMode,
        /// <summary>
        /// the name only mode, also cell shows a thumbnail and the name of of the USER's account(might be grey)
        /// </summary>
        ListMode,
    }

     //the performance quality of the preview effect
     /// <summary>
    /// the performance quality of the preview effect
    /// </summary>
    public enum PerformanceQuality
    {
        /// <summary>
        /// None is 0, so an unset value means no quality has been chosen. Hd and Sd are 1 and 2 by
        /// position, so reordering changes their numbers.
        /// </summary>
        None,
        Hd,
        Sd
    }

    /// <summary>
    /// The definition of playback state of media player
    /// </summary>
    public enum PlaybackState
    {
        /// <summary>
        /// Media is stopped and paused. Requires special attention.
        /// </summary>
        Stopped,
        /// <summary>
        /// Media is paused. This is not same as stopped.
        /// </summary>
        Paused,
        /// <summary>
        /// Media is running, playing or buffering.
        /// </summary>
        Running,
        // Members the callers use, added after the existing ones with values that do not collide.
        None = 3,
        // A playing player reports Running; Playing names the same state.
        Playing = Running,
        Recording = 4,
    }

     /// <summary>
    /// The description of event type of media player
    /// </summary>
    public enum PlaybackEvent
    {
        /// <summary>
        /// no event should happen
        /// </summary>
        Unknown,
        /// <summary>
        /// the playback position of the media is changed
        /// </summary>
        PositionChanged,
        /// <summary>
        /// the media was open
        /// </summary>
        MediaOpened,
        /// <summary>
        /// the media need to be updated
        /// </summary>
        MediaUpdated,
        /// <summary>
        /// the media was failed
        /// </summary>
        MediaFailed,
        /// <summary>
        /// the media reaches the end frame
        /// </summary>
        MediaEnded,
        /// <summary>
        /// the media was closed
        /// </summary>
        MediaClosed,
        /// <summary>
        /// the media was stared or paused or stopped
        /// </summary>
        StateChanged,
        /// <summary>
        /// the media file of the media has been changed
        /// </summary>
        ImageUpdated,
        /// <summary>
        /// out of memory
        /// </summary>
        OutOfMemory,
        /// <summary>
        /// not enough physical memory
        /// </summary>
        NotEnoughPhysicalMemory,
        /// <summary>
        /// video has been updated
        /// </summary>
        VideoUpdated,
        /// <summary>
        /// ctrl render background state has been changed.
        /// </summary>
        BGRenderingState,
        // Names the listeners wait for, given to the events the players raise: the sample
        // player's graph is loaded on MediaOpened and its video format set on VideoUpdated, the
        // trim dialog rewinds on MediaEnded.
        GraphLoaded = MediaOpened,
        MediaOpend = MediaOpened,
        VideoFormatConfiged = VideoUpdated,
        Invalidated = VideoUpdated,
        CurrentPositionUpdated = PositionChanged,
        Position = PositionChanged,
        Stop = MediaEnded,
        EndOfStream = MediaEnded,
        EOS_JUMP = MediaEnded,
        // The frame previews' presenter events.
        Load = 13,
        Play = 14,
        Pause = 15,
    }
    /// <summary>
    /// The definition of Stretch option
    /// </summary>
    public enum StretchType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,
        /// <summary>
        /// To overwrite following assets
        /// </summary>
        Overwrite,
        /// <summary>
        /// to shfit all followed assets
        /// </summary>
        Shift,
        /// <summary>
        /// to detect whether there is space to stretch asset or not.
        /// </summary>
        UseGap,
        // Names the picture-in-picture wizard uses for the placements above: in the gap,
        // overwriting, or inserted with the rest shifted along.
        InGap = UseGap,
        UseGapMode = UseGap,
        OverWrite = Overwrite,
        OverwriteMode = Overwrite,
        FillGap = Shift,
        InsertNewMode = Shift,
        // The duration dialog's stretches.
        Fill = 4,
        MoveNeighboringItems = 8,
    }
    /// <summary>
    /// The definition of type of title regarding title type dialog
    /// </summary>
    public enum TitleType
    {
        /// <summary>
        /// Create a slide show title
        /// </summary>
        SlideShow,
        /// <summary>
        /// Create a single video title 
        /// </summary>
        SingleVideo,
        /// <summary>
        /// Create a movie title
        /// </summary>
        Movie,
        // Members the callers use: the core's movie and photo titles are the movie and slide show
        // titles above; an audio title is a kind of its own.
        TITLE_TYPE_AUDIO = 3,
        TITLE_TYPE_MOVIE = Movie,
        TITLE_TYPE_PHOTO = SlideShow,
    }

    /// <summary>
    /// Direction of a vertical reveal
    /// </summary>
    public enum VerticalRevealMode
    {
        /// <summary>
        /// Doing  Nothing
        /// </summary>
        None,
        /// <summary>
        /// From top to bottom
        /// </summary>
        FromTopToBottom,
        /// <summary>
        /// From bottom to top
        /// </summary>
        FromBottomToTop,
        /// <summary>
        /// From center to the edge
        /// </summary>
        FromCenterToEdge,
    }
    /// <summary>
    /// Scale shared by the timeline. Pixel length grows linearly with duration at 20 pixels per
    /// second, so a 90 s span is 90 * 20 = 1,800 pixels. Changing one constant without the other
    /// breaks that link.
    /// </summary>
    public static class UICommonDefinition
    {
        /// <summary>
        /// pixel between start point to end point of a track
        /// </summary>
        public const double ONE_SECOND_LENGTH = 20;
        /// <summary>
        /// Must stay ONE_SECOND_LENGTH / 1000 (20 / 1000 = 0.02), or positions given in
        /// milliseconds and in seconds will disagree. Example: 2,500 ms * 0.02 = 50 pixels, the
        /// same as 2.5 s * 20.
        /// </summary>
        public const double ONE_MILISECOND_LENGTH = 0.02;
     
    }
    ///<summary>
    //PlayBack source type
    ///</summary>
    internal enum PlayBackSourceType
    {
        /// <summary>
        /// PlayBack source type is Media File
        /// </summary>
        MediaFile = 0,
        /// <summary>
        /// PlayBack source type is Vision Timeline
        /// </summary>
        Timeline = 1,
    };
    /// <summary>
    /// popup placement enum
    /// </summary>
    public enum ToggleButtonPopUpMenuPlacementMode
    {
        /// <summary>
        /// mouse point
        /// </summary>
        MousePoint,
        /// <summary>
        /// left
        /// </summary>
        Left,
        /// <summary>
        /// left and half of height
        /// </summary>
        LeftAndHalfHeight,
        /// <summary>
        /// left and first selected item
        /// </summary>
        LeftAndFirstSelectedItem,
        /// <summary>
        /// right
        /// </summary>
        Right,
        /// <summary>
        ///  right and half of height
        /// </summary>
        RightAndHalfHeight,
        /// <summary>
        /// right and first selected item
        /// </summary>
        RightAndFirstSelectedItem,
        /// <summary>
        /// bottom
        /// </summary>
        Bottom,
        /// <summary>
        /// top
        /// </summary>
        Top,
        /// <summary>
        /// bottom and right alignment
        /// </summary>
        BottomAndRightAligned,
    }

    /// <summary>
    /// Auto is 0, so a default value asks for detection rather than a fixed mode. The other modes
    /// are positional (D3DImage 1, HWnd 2, Grabber 3); adding new modes at the end keeps existing
    /// numbers.
    /// </summary>
    public enum PreviewRenderMode
    {
        /// <summary>
        ///  auto detect the render mode
        /// </summary>
        Auto,
        /// <summary>
        /// render mode is D3DImage
        /// </summary>
        D3DImage,
        /// <summary>
        /// render mode is HWnd
        /// </summary>
        HWnd,
        /// <summary>
        /// render mode is Grabber
        /// </summary>
        Grabber,
        // Members the callers use, added after the existing ones with values that do not collide.
        Adv = 4,
    }
    ///<summary>
    //preview frame size definition
    ///</summary>
    public enum PreviewSize
    {
        /// <summary>
        /// low definition video frame size
        /// </summary>
        QualityLow = 1,
        /// <summary>
        /// normal video frame size
        /// </summary>
        QualityMedium = 2,
        /// <summary>
        /// high definition frame size
        /// </summary>
        QualityHigh = 3,
        /// <summary>
        /// Full HD frame size
        /// </summary>
        QualityVeryHigh = 4,
        // Names the preview's size converter uses for the four sizes above.
        Size33 = QualityLow,
        Size50 = QualityMedium,
        Size66 = QualityHigh,
        Size100 = QualityVeryHigh,
    }

    /// <summary>
    /// Asset will be operated
    /// </summary>
    public enum TrackOperateMode
    {
        /// <summary>
        /// Standard is 0 and Shift is 1, by position. Overwrite is pinned to 3, so no member has
        /// the value 2. A member added after Shift without an explicit value would take 2, and
        /// Overwrite keeps 3 wherever members are inserted.
        /// </summary>
        Standard,
        Shift,
        Overwrite = 3,
        // Members the callers use. The plain drop and removal that leaves the other items where
        // they are (Default, InsertAt, Normal, None, NormalDel) is Standard; the modes that move the
        // later items (the Shift-key drop ShiftAndInsert, Insert, InsertMode, MoveRight, Ripple and
        // the delete-and-close-gap CloseGap, DeleteAndClosGap) are Shift; the Alt-key drop ReplaceAt
        // and the other spellings of Overwrite are Overwrite. Replacing a clip (REPLACE, Replace,
        // the Ctrl-key drop ShiftAndReplace), the magnet drop (Magnet, Magnetic) and filling gaps
        // (UseGapsToFill, UsingGap) are one mode each; the rest are modes of their own.
        Add = 4,
        Allfollow = 5,
        Auto = 6,
        CanEnableGap = 7,
        CloseGap = Shift,
        Default = Standard,
        DeleteAndClosGap = Shift,
        Insert = Shift,
        InsertAt = Standard,
        InsertMode = Shift,
        Jump = 14,
        KeepGapWithDestroyStructure = 15,
        Magnet = 16,
        Magnetic = Magnet,
        MoveRight = Shift,
        None = Standard,
        Normal = Standard,
        NormalDel = Standard,
        OVERWRITE = Overwrite,
        OverWrite = Overwrite,
        Overlap = 24,
        OverrideAndEnableGap = 25,
        OverwriteMode = Overwrite,
        REPLACE = 27,
        Replace = REPLACE,
        ReplaceAt = Overwrite,
        Ripple = Shift,
        RippleAll = 31,
        SHIFT = Shift,
        ShiftAndInsert = Shift,
        ShiftAndReplace = REPLACE,
        ShiftTrack = 35,
        Split = 36,
        TrackOperateMode_DeleteItemFromUI = 37,
        UseGapsToFill = 38,
        UsingGap = UseGapsToFill,
    }

    /// <summary>
    /// Define tool tip show type
    /// </summary>
    public enum ToolTipShowType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,
        /// <summary>
        /// Short
        /// </summary>
        Short,
        /// <summary>
        /// Long
        /// </summary>
        Long,
        /// <summary>
        /// None
        /// </summary>
        None,
    }

    /// <summary>
    /// The enum about how to change the clip length if the defined option is 'stretch'.
    /// </summary>
    public enum StretchOption
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,
        /// <summary>
        /// Stretch by adding the when extending or decreasing the length of this clip from the start time to the specified length.
        /// </summary>
        SetDuration,
        /// <summary>
        /// Stretch by adding gap to fill in the space to make the remaining assets to adjust the start time to fill up the gap when decreasing the length of this clip.
        /// </summary>
        AutoFillGap,
        // Names the picture-in-picture settings use for the options above.
        AutoFillTheGap = AutoFillGap,
        // Options of their own.
        ClipOrPadTemplate = 4,
        FillMarkedRange = 5,
        TrimEnd = 6,
    }


    /// <summary>
    /// the options of toolbar button
    /// </summary>
    [Flags]
    public enum ToolButtonValue : uint
    {
        /// <summary>
        /// no button is turned on
        /// </summary>
        Unknown         = 0,
        /// <summary>
        /// standard mode button is turned on
        /// </summary>
        Standard        = 0x1,
        /// <summary>
        /// rect-select-mode is selected  |_/_|
        /// </summary>
        SelectRect      = 0x2,
        /// <summary>
        /// left-right-select-mode is selected  |/  /|
        /// </summary>
        SelectLR        = 0x4,
        /// <summary>
        /// left-select-mode same as right one  |/  | |
        /// </summary>
        SelectLeft      = 0x8,
        /// <summary>
        /// right-right-mode is selected |  |/  |
        /// </summary>
        SelectRight     = 0x10,
        /// <summary>
        /// Cut is selected
        /// </summary>
        Cut = 0x20,
        /// <summary>
        /// Roll is selected
        /// </summary>
        Roll = 0x40,
        /// <summary>
        /// Slip  is selected
        /// </summary>
        Slip = 0x80,
        // Names the callers use for the tools above: the C key sets Cutter and the clips and
        // transitions wait for Blade/ToolButtonValueCut, the H key sets SelectRectangular and the
        // marquee waits for Select, the standard tool is set as Texture; the cursor converter
        // gives Extend/Reduce/Push/Split the cursors of SelectLeft/SelectRight/SelectLR/Cut.
        None = Unknown,
        Texture = Standard,
        SelectTool = Standard,
        ToolButtonValueSelect = Standard,
        Edit = Standard,
        Tool_Edit = Standard,
        Select = SelectRect,
        SelectRectangular = SelectRect,
        AllTracks = SelectLR,
        Push = SelectLR,
        RangeGapLeft = SelectLeft,
        Extend = SelectLeft,
        RangeGapRight = SelectRight,
        Reduce = SelectRight,
        Blade = Cut,
        Cutter = Cut,
        Split = Cut,
        ToolButtonValueCut = Cut,
        /// <summary>
        /// Pan is selected
        /// </summary>
        Pan = 0x100,
    }
    /// <summary>
    /// Sort mode of the track sortable asset
    /// </summary>
    public enum SortMode
    {
        /// <summary>
        /// Unknown type
        /// </summary>
        Unknown,
        /// <summary>
        /// Sort photo asset by file name
        /// </summary>
        Name,
        /// <summary>
        /// Sort photo asset by day
        /// </summary>
        Day,
        /// <summary>
        /// Sort photo asset by month
        /// </summary>
        Month,
        /// <summary>
        /// Sort photo asset by year
        /// </summary>
        Year,
        /// <summary>
        /// Sort MyMusic asset by duration
        /// </summary>
        Duration,
        /// <summary>
        /// Sort MyMusic asset by color label
        /// </summary>
        ColorLabel,
        /// <summary>
        /// Sort MyMusic asset by Myaudio files.
        /// </summary>
        MyAudio,
        /// <summary>
        /// Sort MyMusic asset by Album.
        /// </summary>
        Album,
        /// <summary>
        /// Sort MyMusic asset by Artist.
        /// </summary>
        Artist,
        /// <summary>
        /// Sort MyMusic asset by Genre.
        /// </summary>
        Genre,
        // Names the library sorts use for the orders above.
        SortByName = Name,
        SortByDuration = Duration,
        SortByAudioDuration = Duration,
        SortByColorLabel = ColorLabel,
        SortByAudioColorLabel = ColorLabel,
        SortByAudioAlbum = Album,
        SortByAudioArtist = Artist,
        SortByAudioGenre = Genre,
        // Orders of their own.
        Newest = 11,
        Oldest = 12,
        Shortest = 13,
        SortByCreateDate = 20,
        SortByModifyDate = 22,
        SortByRecordDate = 24,
    }

    /// <summary>
    /// The definition of view modes of the project
    /// </summary>
    public enum TitleViewMode
    {
        /// <summary>
        /// The mode is to let the clip tile shows by time based
        /// </summary>
        Timeline,
        /// <summary>
        /// The mode is to let the clip tile shows by storyboard.
        /// </summary>
        Storyboard,
    }

    /// <summary>
    /// project mode defintion
    /// </summary>
    public enum ProjectMode
    {
        /// <summary>
        /// no project mode
        /// </summary>
        None,
        /// <summary>
        /// express mode
        /// </summary>
        ExpressMode,
        /// <summary>
        /// advanced mode
        /// </summary>
        AdvancedMode,
        // Names the mode switch uses for the modes above.
        BasicMode = ExpressMode,
        Advance = AdvancedMode,
    }
    /// <summary>
    /// The definition of how to proccess the specified thread
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>
        /// The thread is to process publlisher jobs. For example message from publisher.
        /// </summary>
        PublisherThread,
        /// <summary>
        /// The thread is to process UI jobs.
        /// </summary>
        UIThread,
        /// <summary>
        /// The thread is to process background jobs. The jobs would not be involed any UI interface.
        /// </summary>
        BackgroundThread,
    }

    #region Win32 AVStruct
    //Class for converting non-pointer variants with P/Invoke
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    internal struct VideoInfoHeader
    {
        /// <summary>
        /// Fields follow the native VIDEOINFOHEADER order: source rect, target rect, bit rate, bit
        /// error rate, time per frame, bitmap header. The struct uses default sequential layout, so
        /// reordering or inserting a field shifts every later offset and breaks marshalling.
        /// </summary>
        public SelleVan.Common.Interop.DsRect                 SrcRect;
        public SelleVan.Common.Interop.DsRect                 TargetRect;
        public Int32                                       BitRate;
        public Int32                                       BitErrorRate;
        /// <summary>
        /// Time per frame in 100-nanosecond units, e.g. 25 fps gives 10,000,000 / 25 = 400,000.
        /// </summary>
        public long                                        AverageTimePerFrame;
        //below is the HEADER Info part
        public SelleVan.Common.Interop.BitmapInfoHeader       BmiHeader;
    };
    #endregion

    #region Player Definition
    /// <summary>
    /// WndMsgProcessor methods handler definition
    /// </summary>
    /// <param name="hwnd">Window handle of current HwndSource</param>
    /// <param name="msg">System Message</param>
    /// <param name="wParam">message parameter</param>
    /// <param name="lParam">long message parameter</param>
    public delegate void WndProcHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);
    #endregion

    #region Media Definition
    ///<summary>
    ///media type
    ///</summary>
    internal enum PlaybackMediaType
    {
        /// <summary>
        /// media contains audio and video
        /// </summary>
        IsVideoAudio = 0,
        /// <summary>
        /// media is video media
        /// </summary>
        IsVideo = 1,
        /// <summary>
        /// media is audio media
        /// </summary>
        IsAudio = 2
    };
    #endregion

    #region Interop Definition

    /// <summary>
    /// define about video format
    /// </summary>
    public enum VideoRatio
    {
        /// <summary>
        /// Numbered by position, with UnKnown 0 and the default; Ratio_4_3 is 1, Ratio_16_9 is 2,
        /// Ratio_2_1 is 3. Inserting a ratio before CustomDefined raises its number from 4.
        /// </summary>
        UnKnown,
        Ratio_4_3,
        Ratio_16_9,
        Ratio_2_1,
        CustomDefined,
        // Names the timeline uses for the ratios above.
        Ratio_16x9 = Ratio_16_9,
        VR_16_9 = Ratio_16_9,
        VR_2_1 = Ratio_2_1,
        VR_4_3 = Ratio_4_3,
        // A ratio of its own (portrait).
        VR_9_16 = 9,
     }

    /// <summary>
    /// define about resolution. UHD resolutions 4096x2048 and 4096x2304 are not according UHD official standard,
    /// but they are supported by RoxioNow.
    /// </summary>
    public enum VideoResolution
    {
        /// <summary>
        /// UnKnown is 0, so an unset value reads as unknown. Every member is numbered by position,
        /// so inserting one renumbers all members after it; CustomDefined is currently 10.
        /// </summary>
        UnKnown,
        /// <summary>
        /// SD resolution Standard TV 640X480
        /// </summary>
        TV_Standard,
        /// <summary>
        /// SD resolution WideSceen 640X360
        /// </summary>
        TV_Widescreen,
        /// <summary>
        /// HDTV Basic Resolution 1280X720
        /// </summary>
        HDTV_Basic,
        /// <summary>
        /// HDTV Normal Resolution 1440X1080
        /// </summary>
        HDTV_Normal,
        /// <summary>
        /// HDTV FullHD Resulution 1920X1080
        /// </summary>
        HDTV_FullHd,
        /// <summary>
        /// UHDTV_4K Resolution 3840X2160
        /// </summary>
        UHDTV_4K_3840x2160,
        /// <summary>
        /// UHDTV_4K Resolution 4096X2048
        /// </summary>
        UHDTV_4K_4096x2048,
        /// <summary>
        /// UHDTV_4K Resolution 4096X2160
        /// </summary>
        UHDTV_4K_4096x2160,
        /// <summary>
        /// UHDTV_4K Resolution 4096X2304
        /// </summary>
        UHDTV_4K_4096x2304,
       CustomDefined,
        // Names the settings and converters use for the sizes above: 720p is the basic HD size,
        // 1080p the normal one (1440x1080) and 1080i the full one, as the format converter pairs
        // them; 480p and 576p are the standard and widescreen D1 sizes.
        Unknown = UnKnown,
        ResolutionUnknown = UnKnown,
        Full_D1_4_3 = TV_Standard,
        ResolutionStandard = TV_Standard,
        Resolution_480p = TV_Standard,
        Full_D1_16_9 = TV_Widescreen,
        ResolutionWidescreen = TV_Widescreen,
        Resolution_576p = TV_Widescreen,
        HighDef_BD_Basic = HDTV_Basic,
        ResolutionHD720p = HDTV_Basic,
        Resolution_720p = HDTV_Basic,
        HighDef_BD = HDTV_Normal,
        ResolutionHD1080p = HDTV_Normal,
        Resolution_1080p = HDTV_Normal,
        HighDef_BD_Full = HDTV_FullHd,
        ResolutionHD1080i = HDTV_FullHd,
        Resolution_1080i = HDTV_FullHd,
        ResolutionUHD_4K = UHDTV_4K_3840x2160,
        Resolution_2160p30 = UHDTV_4K_3840x2160,
        ResolutionCinemaHDui7 = UHDTV_4K_4096x2048,
        Resolution_2048p24 = UHDTV_4K_4096x2048,
        ResolutionCinemaHDui8 = UHDTV_4K_4096x2160,
        Resolution_2160p24 = UHDTV_4K_4096x2160,
        ResolutionCinemaHDui9 = UHDTV_4K_4096x2304,
        Resolution_2304p24 = UHDTV_4K_4096x2304,
        Custom = CustomDefined,
        ResolutionCustom = CustomDefined,
        // Sizes of their own: portrait HD (which the format converter names 1080p 9:16), the
        // universal format, no size, and the export profiles' sizes (the frame-rate table keys each
        // one apart).
        FullHd_PortraitVideo = 12,
        Resolution_1080p_9_16 = FullHd_PortraitVideo,
        ResolutionUniversalFormat = 28,
        Invalid = 18,
        V_D1_1_2 = 42,
        V_D1_1_4 = 43,
        V_D1_1_8 = 44,
        V_DVD10 = 45,
        V_EMPTY = 46,
        V_H264_HD1080 = 47,
        V_HD1080I = 48,
        V_HD1080_INTERNET = 49,
        V_Mobile_NTSC = 50,
        V_Mobile_PAL = 51,
        V_ONE_HD = 52,
        V_PS3 = 53,
        V_SCREEN_HD = 54,
    }
    #endregion
}
