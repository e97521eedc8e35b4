using System.Runtime.InteropServices;

namespace SelleVan.Common
{
    /// <summary>
    /// NTSC formats take 1 to 3 and PAL formats 4 to 6 in the same order, so a PAL value is its
    /// NTSC counterpart plus 3. For example, NTSC_16X9_HD (3) maps to PAL_16X9_HD (6). Unknown (0)
    /// is the default.
    /// </summary>
    public enum AssetFormat
    {
        Unknown = 0,
        /// <summary>
        /// NTSC 4:3
        /// </summary>
        NTSC_4X3 = 1,

        /// <summary>
        /// NTSC 16:9 SD
        /// </summary>
        NTSC_16X9_SD = 2,

        /// <summary>
        /// NTSC 16:9 HD
        /// </summary>
        NTSC_16X9_HD = 3,

        /// <summary>
        /// PAL 4:3
        /// </summary>
        PAL_4X3 = 4,

        /// <summary>
        /// PAL 16:9 SD
        /// </summary>
        PAL_16X9_SD = 5,

        /// <summary>
        /// PAL 16:9 HD
        /// </summary>
        PAL_16X9_HD = 6

    }

    /// <summary>
    /// Timeline's VMDMediaStream has the AssetFormatFactor property to identify the asset format
    /// </summary>
    [System.Flags]
    public enum AssetFormatFactor
    {
        /// <summary>
        /// Unknown or no matter what this media is
        /// </summary>
        None    = 0x00,
        /// <summary>
        /// when set with IsSD | IsNTSC | Is4X3, indicating it's asset format (4X3 NTSC SD) is known
        /// </summary>
        Init    = 0x01,

        /// <summary>
        /// SD element, the most low level
        /// </summary>
        IsSD    = 0x02,
        /// <summary>
        /// NTSC element, the middle level
        /// </summary>
        IsNTSC  = 0x04,
        /// <summary>
        /// 4X3 element, the high level
        /// </summary>
        Is4X3   = 0x08
    }
    
    /// <summary>
    /// Numbers do not follow declaration order: AR_2_1 is 5, after Custom (4). Sorting by value
    /// therefore puts AR_221x100 (3) before Custom and AR_2_1 last. Not interchangeable with
    /// OptionsAspectRatio: casting AR_221x100 (3) lands on Aspect_Custom.
    /// </summary>
    public enum AspectRatio
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0x00,

        /// <summary>
        /// AR 4:3
        /// </summary>
        AR_4_3  = 0x01,

        /// <summary>
        /// AR 16:9
        /// </summary>
        AR_16_9 = 0x02,

        /// <summary>
        /// AR 2:1
        /// </summary>
        AR_2_1 = 0x05,

        /// <summary>
        /// AR 2.21:1
        /// </summary>
        AR_221x100 = 0x03,

        /// <summary>
        /// Custom
        /// </summary>
        Custom = 0x04,
        // Members the callers use: the other names of 4:3 (SD), 16:9 (HD), 2.21:1 (ImaxDigial,
        // _Original), 2:1 (Horizontal, _Anamorphic), 9:16 (_Wide) and Custom are aliases, the rest
        // are ratios of their own.
        AR_16X9 = AR_16_9,
        AR_18X9 = 7,
        AR_4X3 = AR_4_3,
        AR_Free = 9,
        AspectRatio_16x9 = AR_16_9,
        AspectRatio_221x100 = AR_221x100,
        AspectRatio_2x1 = AR_2_1,
        AspectRatio_4x3 = AR_4_3,
        AspectRatio_9x16 = 14,
        AspectRatio_Auto = 15,
        AspectRatio_Custom = Custom,
        AspectRatio_SourceRatio = 17,
        Aspect_16x9 = AR_16_9,
        Aspect_4x3 = AR_4_3,
        HD = AR_16_9,
        Horizontal = AR_2_1,
        ImaxDigial = AR_221x100,
        Ratio16to9 = AR_16_9,
        Ratio4to3 = AR_4_3,
        SD = AR_4_3,
        Screen_16_9 = AR_16_9,
        _16x9 = AR_16_9,
        _4x3 = AR_4_3,
        _Anamorphic = AR_2_1,
        _Original = AR_221x100,
        _Wide = AspectRatio_9x16,
        aspect_16_9 = AR_16_9,
        aspect_221_100 = AR_221x100,
        aspect_2_1 = AR_2_1,
        aspect_4_3 = AR_4_3,
        aspect_9_16 = AspectRatio_9x16,
        aspect_default = 37,

    }

    /// <summary>
    /// Each value equals the total channel count, the LFE channel included, so CH_5_1 is 6. Apart
    /// from Unknown (0), a value can be used directly as a channel count.
    /// </summary>
    public enum AudioChannel
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0x00,

        /// <summary>
        /// Mono
        /// </summary>
        Mono    = 0x01,

        /// <summary>
        /// Stereo
        /// </summary>
        Stereo  = 0x02,

        /// <summary>
        /// 3.0
        /// </summary>
        CH_3    = 0x03,
        /// <summary>
        /// 4.0
        /// </summary>
        CH_4_0  = 0x04,

        /// <summary>
        /// 5.0
        /// </summary>
        CH_5_0  = 0x05,

        /// <summary>
        /// 5.1
        /// </summary>
        CH_5_1  = 0x06,
        // Names the trim dialog and the settings use for the layouts above.
        Channel_Normal = Mono,
        Channel_Stereo = Stereo,
        Channel_Three = CH_3,
        Channel_Four = CH_4_0,
        Channel_Five = CH_5_0,
        Channel_Five_One = CH_5_1,
        Surround = CH_5_1,
        Surround51 = CH_5_1,
        // No layout chosen (the settings' unchecked box).
        Auto = 7,
    }

    public enum DropZoneProjectType
    {
        None = 0,
        Editing = 1,
        Authoring = 2,
    }



    /// <summary>
    /// Not numbered like OptionsFrameRate, which inserts Automatic at 2. FR_25 is 4 here but 5
    /// there, so a direct cast of FR_25 yields FrameRate_24. Convert member by member.
    /// </summary>
    public enum FrameRate
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown     = 0x00,

        /// <summary>
        /// Custom
        /// </summary>
        Custom      = 0x01,

        /// <summary>
        /// 23.967 fps
        /// </summary>
        FR_23_976    = 0x02,

        /// <summary>
        /// 24 fps
        /// </summary>
        FR_24   = 0x03,

        /// <summary>
        /// 25 fps
        /// </summary>
        FR_25   = 0x04,

        /// <summary>
        /// 29.970 fsp
        /// </summary>
        FR_29_97 = 0x05,

        /// <summary>
        /// 50 fps
        /// </summary>
        FR_50   = 0x06,

        /// <summary>
        /// 59.940 fps
        /// </summary>
        FR_59_94  = 0x07

        
    }

    public enum FrameStruct
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown     = 0x00,

        /// <summary>
        /// Progressive
        /// </summary>
        Progressive = 0x01,

        /// <summary>
        /// Interlaced
        /// </summary>
        Interlaced  = 0x02,
        // Names the dialogs read for Interlaced.
        FieldBased = Interlaced,
        Interlace = Interlaced,
    }

    public enum FilterMode
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0x00,

        /// <summary>
        /// All
        /// </summary>
        All     = 0x01,
        
        /// <summary>
        /// Last Imported
        /// </summary>
        LastImported = 0x02,

        /// <summary>
        /// Used
        /// </summary>
        Used     = 0x03,

        /// <summary>
        /// Unused
        /// </summary>
        Unused = 0x04,

        /// <summary>
        /// My Favorites
        /// </summary>
        MyFavorites = 0x05,

        /// <summary>
        /// Sample Music
        /// </summary>
        SampleMusic = 0x06,

        /// <summary>
        /// My Music
        /// </summary>
        MyMusic = 0x07,
        // Names the library views use for the filters above.
        NoFilter = All,
        LastImport = LastImported,
        AddedWithinWeek = LastImported,
        WasUsed = Used,
        NotUsed = Unused,
        Favorite = MyFavorites,
        FavoriteMedia = MyFavorites,
        Favorites = MyFavorites,
        FavoritesOnly = MyFavorites,
        IsFavorite = MyFavorites,
        Sample = SampleMusic,
        // A name or type edit, which no filter shows by.
        NameFilter = 8,
        TypeFilter = 9,
    }

    /// <summary>
    /// None is 0x0B, not zero, so default(GroupMode) is Unknown rather than None.
    /// </summary>
    public enum GroupMode
    {
        /// <summary>
        /// The unknown
        /// </summary>
        Unknown     = 0x00,
        /// <summary>
        /// The name
        /// </summary>
        Name        = 0x01,
        /// <summary>
        /// The day
        /// </summary>
        Day         = 0x02,
        /// <summary>
        /// The month
        /// </summary>
        Month       = 0x03,
        /// <summary>
        /// The year
        /// </summary>
        Year        = 0x04,
        /// <summary>
        /// The duration
        /// </summary>
        Duration    = 0x05,
        /// <summary>
        /// The color label
        /// </summary>
        ColorLabel  = 0x06,
        /// <summary>
        /// The music attribute - My Audio
        /// </summary>
        MyAudio     = 0x07,
        /// <summary>
        /// The music attribute - Album
        /// </summary>
        Album       = 0x08,
        /// <summary>
        /// The music attribute - Artist
        /// </summary>
        Artist      = 0x09,
        /// <summary>
        /// The music attribute - Genre
        /// </summary>
        Genre       = 0x0A,
        /// <summary>
        /// The none
        /// </summary>
        None        = 0x0B,
        // Members the callers use: the GroupBy names of the groupings above are aliases (by date is
        // by day, by type the my-audio grouping), as are Date, Label and AllLabel, and AITag, Face and
        // Place of the AI-tag, person and location groupings; the rest are groupings of their own.
        AITag = GroupByAITag,
        AllLabel = ColorLabel,
        ByDuration = Duration,
        ContentNameFromFileAnalysis = 15,
        Date = Day,
        Face = GroupByPerson,
        Flat = 18,
        GroupByAITag = 19,
        GroupByAlbum = Album,
        GroupByAlphabet = Name,
        GroupByArtist = Artist,
        GroupByDate = Day,
        GroupByDay = Day,
        GroupByDuration = Duration,
        GroupByGenre = Genre,
        GroupByLabel = ColorLabel,
        GroupByLocation = 28,
        GroupByMonth = Month,
        GroupByNone = None,
        GroupByPerson = 31,
        GroupByType = MyAudio,
        GroupByYear = Year,
        GroupOfFacesMode = 34,
        GroupOfLocationMode = 35,
        GroupOfPictureMode = 36,
        GroupOfTagMode = 37,
        Label = ColorLabel,
        MassChange = 39,
        Place = GroupByLocation,
    }

    /// <summary>
    /// Nation and Region match the Windows GEOCLASS_NATION (16) and GEOCLASS_REGION (14) values,
    /// which is why they are not sequential.
    /// </summary>
    public enum GeoClass
    {
        None = 0,
        Nation = 16,
        Region = 14
    }

    public enum HorizontalRevealMode
    {
        None = 0,
        FromLeftToRight = 1,
        FromRightToLeft = 2,
        FromCenterToEdge = 3,
    }

    /// <summary>
    /// COM import of the DirectShow Sample Grabber interface. With InterfaceIsIUnknown the
    /// declaration order is the vtable order, so methods must not be reordered, inserted or
    /// removed. PreserveSig means failures come back as HRESULT return values instead of
    /// exceptions, so callers must check them.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("6B652FFF-11FE-4FCE-92AD-0266B5D7C78F")]
    internal interface ISampleGrabber
    {
        /// <summary>
        /// When true, the graph stops after the first sample is delivered.
        /// </summary>
        [PreserveSig]
        int SetOneShot([In, MarshalAs(UnmanagedType.Bool)] bool oneShot);

        [PreserveSig]
        int SetMediaType([In, MarshalAs(UnmanagedType.LPStruct)] Interop.AMMediaType mediaType);

        [PreserveSig]
        int GetConnectedMediaType([Out, MarshalAs(UnmanagedType.LPStruct)] Interop.AMMediaType mediaType);

        [PreserveSig]
        int SetBufferSamples([In, MarshalAs(UnmanagedType.Bool)] bool bufferThem);

        /// <summary>
        /// Samples are only kept after SetBufferSamples(true). Called with a null buffer, it writes
        /// the needed size into bufferSize. The caller then allocates that many bytes, calls again,
        /// and owns that memory.
        /// </summary>
        [PreserveSig]
        int GetCurrentBuffer(ref int bufferSize, System.IntPtr buffer);

        [PreserveSig]
        int GetCurrentSample(System.IntPtr sample);

        /// <summary>
        /// whichMethodToCallback 0 selects SampleCB and 1 selects BufferCB on the callback object.
        /// </summary>
        [PreserveSig]
        int SetCallback(ISampleGrabberCB callback, int whichMethodToCallback);
    }

    /// <summary>
    /// These methods run on the DirectShow streaming thread, not the UI thread. The sample or
    /// buffer pointer is only valid during the call, so copy what is needed before returning.
    /// </summary>
    [ComImport]
    [Guid("0579154A-2B53-4994-B0D0-E773148EFF85")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ISampleGrabberCB
    {
        [PreserveSig]
        int SampleCB(double sampleTime, System.IntPtr sample);

        [PreserveSig]
        int BufferCB(double sampleTime, System.IntPtr buffer, int bufferLen);
    }

    public enum LinkedAudioBehavior
    {
        UnlinkAndMute = 0,
        UnlinkAndDelete = 1
    }

    public enum OptionsAspectRatio
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Aspect_Unknown = 0x00,

        /// <summary>
        /// AR 4:3
        /// </summary>
        Aspect_4_3 = 0x01,

        /// <summary>
        /// AR 16:9
        /// </summary>
        Aspect_16_9 = 0x02,

        

        /// <summary>
        /// Custom
        /// </summary>
        Aspect_Custom = 0x03,

        /// <summary>
        /// Automatic
        /// </summary>
        Aspect_Automatic = 0x04,
        // Names the settings use for the ratios above (the core hands in the numbers above).
        _4_3 = Aspect_4_3,
        _16_9 = Aspect_16_9,
        AspectRatio_16x9 = Aspect_16_9,
        Wide = Aspect_16_9,
    }
    /// <summary>
    /// Automatic (4) sits between AC-3 2.0 (3) and AC-3 5.1 (5), so the codec cannot be told from a
    /// numeric range.
    /// </summary>
    public enum OptionsAudioFormat
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Audio_Unknown = 0x00,

        /// <summary>
        /// Mpeg 2 Layer II
        /// </summary>
        Audio_MP2 = 0x01,

        
        /// <summary>
        /// LPCM
        /// </summary>
        Audio_LPCM = 0x02,

        /// <summary>
        /// AC-3 2.0
        /// </summary>
        Audio_AC3_2_0 = 0x03,

        /// <summary>
        /// Automatic
        /// </summary>
        Audio_Automatic = 0x04,

        /// <summary>
        /// AC-3 5.1
        /// </summary>
        Audio_AC3_5_1 = 0x05,        

        /// <summary>
        /// AC-3 5.0
        /// </summary>
        Audio_AC3_5_0 = 0x06,
        // Names the settings use for the formats above (the core hands in the numbers above).
        Unknown = Audio_Unknown,
        Stereo = Audio_AC3_2_0,
        Surround = Audio_AC3_5_1,
        Surround5_1 = Audio_AC3_5_1,
    }
    /// <summary>
    /// The same rates as FrameRate, shifted up by one because Automatic takes 2. FrameRate_29_97 is
    /// 6 here, while FR_29_97 is 5 there.
    /// </summary>
    public enum OptionsFrameRate
    {
        /// <summary>
        /// Undefined
        /// </summary>
        FrameRate_Undefined = 0x00,

        /// <summary>
        /// Custom
        /// </summary>
        FrameRate_Custom = 0x01,

        /// <summary>
        /// Automatic
        /// </summary>
        FrameRate_Automatic = 0x02,

        /// <summary>
        /// 23.967 fps
        /// </summary>
        FrameRate_23_976 = 0x03,

        /// <summary>
        /// 24 fps
        /// </summary>
        FrameRate_24    = 0x04,

        /// <summary>
        /// 25 fps
        /// </summary>
        FrameRate_25    = 0x05,

        /// <summary>
        /// 29.970 fsp
        /// </summary>
        FrameRate_29_97 = 0x06,

        /// <summary>
        /// 50 fps
        /// </summary>
        FrameRate_50    = 0x07,

        /// <summary>
        /// 59.940 fps
        /// </summary>
        FrameRate_59_94  = 0x08,
        // Names the settings use for the rates above (the core hands in the numbers above).
        AutoFrameRate = FrameRate_Automatic,
        ForceFrameRate29_97 = FrameRate_29_97,
        ForceFrameRate59_94 = FrameRate_59_94,
        // Rates and modes of their own: forced 30/60, the source's rate, and the DV modes whose
        // interlaced and progressive kinds share a rate.
        ForceFrameRate30 = 11,
        ForceFrameRate60 = 13,
        FrameRateSource = 14,
        NTSC = 15,
        NTSC_P24 = 16,
        NTSC_P30 = 17,
        OriginalFrameRate = 18,
        OriginalFrameRate_2997_PULLUP = 19,
        OriginalFrameRate_29_97 = 20,
        PAL = 21,
        PAL_P24 = 22,
        PAL_P25 = 23,
    }
    /// <summary>
    /// Values run 0x00 to 0x10 without gaps; a new type needs a value past 0x10 so existing ones
    /// keep their numbers.
    /// </summary>
    public enum OptionsMovieType
    {
        /// <summary>
        /// undefined
        /// </summary>
        Type_Undefined   = 0x00,

        /// <summary>
        /// AudioCD
        /// </summary>
        Type_AudioCD     = 0x01, 

        /// <summary>
        /// VCD 1.x or 2.x
        /// </summary>
        Type_VCD        = 0x02,

        /// <summary>
        /// SVCD
        /// </summary>
        Type_SVCD       = 0x03,

        /// <summary>
        /// DVD Video
        /// </summary>
        Type_DVDVideo   = 0x04,

        /// <summary>
        /// DVD Video VR ver.1.2
        /// </summary>
        Type_DVDPVRVideo = 0x05,            

        /// <summary>
        /// Mini DVD
        /// </summary>
        Type_MiniDVD     = 0x06,

        /// <summary>
        /// HD BURN
        /// </summary>
        Type_HDBurn      = 0x07 ,

        /// <summary>
        /// DVD Video VR ver.1.3
        /// </summary>
        Type_DVDMVRVideo =0x08,

        /// <summary>
        /// Movie
        /// </summary>
        Type_Movie = 0x09,

        /// <summary>
        /// DVD Video VFR
        /// </summary>
        Type_DVDVFRVideo = 0x0A,    

        /// <summary>
        /// BDMV
        /// </summary>
        Type_BDMV = 0x0B,           

        /// <summary>
        /// BDAV
        /// </summary>
        Type_BDAV = 0x0C,

        /// <summary>
        /// HD DVD Video
        /// </summary>
        Type_HDDVDVideo = 0x0D,     

        /// <summary>
        /// AVCHD
        /// </summary>
        Type_AVCHD = 0x0E,

        /// <summary>
        /// HD DVD VR
        /// </summary>
        Type_HDDVDVR = 0x0F,

        /// <summary>
        /// DVD3X
        /// </summary>
        Type_DVD3X = 0x10,           
        // Names the settings use for the types above (the core hands in the numbers above).
        VCD = Type_VCD,
        SVCD = Type_SVCD,
        DVD = Type_DVDVideo,
        DVDVideo = Type_DVDVideo,
        MiniDVD = Type_MiniDVD,
        DVDVideoVRExp = Type_DVDMVRVideo,
        TimelineMovie = Type_Movie,
        NVPC_HDVideo = Type_Movie,
        DVDVideoFRExp = Type_DVDVFRVideo,
        BDMovie = Type_BDMV,
        BluRay = Type_BDMV,
        AVCHD = Type_AVCHD,
        // The settings' disc kinds of their own.
        DESIGNEDBLURAY = 20,
        Philips = 27,
        ProfessionalBluRayInterIlaced = 28,
        ProfessionalBluRayProgressive = 29,
        TVStandard = 31,
    };
}
