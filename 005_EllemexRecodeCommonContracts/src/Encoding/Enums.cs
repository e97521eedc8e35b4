/*
 * Enumerations of encoder settings, with each member tagged for display. LocalizableDescription
 * carries a resource key to translate, and Description carries literal text. Many enums also
 * define alias members that share a value with another member. An alias compares equal to that
 * member, and because it carries no attribute, a description looked up through the alias field
 * finds none. Numeric members often hold the physical value, such as bits per second or frames per
 * second times 1000. Small values such as 0 and -1 are reserved for automatic and unknown.
 */
using System.ComponentModel;

namespace Ellemex.Recode.CommonContracts.Encoding
{
    /// <summary>
    /// SourcePAR is an alias of BestFit (1), so the name Enum.ToString returns for that value is
    /// not fixed between the two. SourcePARWithCropping takes the next free value, 4.
    /// </summary>
    public enum AspectSelection
    {
        [LocalizableDescription("idsUnknown")]
        Unknown = 0,
        [LocalizableDescription("idsAR_KeepOriginal")]
        BestFit = 1,
        [LocalizableDescription("idsAR_FitAspectRatio")]
        LetterBox = 2,
        [LocalizableDescription("idsAR_Stretch")]
        Stretch = 3,
        SourcePAR = BestFit,
        [LocalizableDescription("idsAR_KeepOriginalCropped")]
        SourcePARWithCropping = 4,
    }

    /// <summary>
    /// Members above 1 are bits per second, and their descriptions are in kilobits: BitRate_128000
    /// shows "128". Unknown (-1), KeepOriginal (0) and Custom (1) sit below every real rate, so a
    /// value of 1 or less is never a rate. The Abr aliases reuse the 128, 256 and 320 kbit/s
    /// members.
    /// </summary>
    public enum AudioBitRate
    {
        [LocalizableDescription("idsUnknown")]
        Unknown = -1,
        [LocalizableDescription("idsAutomatic")]
        KeepOriginal = 0,
        [LocalizableDescription("idsCustom")]
        Custom = 1,
        [Description("16")]
        BitRate_16000 = 16000,
        [Description("32")]
        BitRate_32000 = 32000,
        [Description("48")]
        BitRate_48000 = 48000,
        [Description("64")]
        BitRate_64000 = 64000,
        [Description("80")]
        BitRate_80000 = 80000,
        [Description("96")]
        BitRate_96000 = 96000,
        [Description("112")]
        BitRate_112000 = 112000,
        [Description("128")]
        BitRate_128000 = 128000,
        [Description("160")]
        BitRate_160000 = 160000,
        [Description("192")]
        BitRate_192000 = 192000,
        [Description("224")]
        BitRate_224000 = 224000,
        [Description("256")]
        BitRate_256000 = 256000,
        [Description("320")]
        BitRate_320000 = 320000,
        [Description("448")]
        BitRate_448000 = 448000,
        IdenticalAsSource = KeepOriginal,
        AbrBitRate128 = BitRate_128000,
        AbrBitRate256 = BitRate_256000,
        AbrBitRate320 = BitRate_320000,
    }

    /// <summary>
    /// Values are channel counts: Channel_5_1 is 6, Channel_8 is 8, and the members are declared
    /// out of numeric order. KeepOriginal (0) has two aliases, and the Mono, Stereo and Surround
    /// names alias the counted members.
    /// </summary>
    public enum AudioChannel
    {
        [LocalizableDescription("idsUnknown")]
        Unknown = -1,
        [LocalizableDescription("idsAutomatic")]
        KeepOriginal = 0,
        [Description("8")]
        Channel_8 = 8,
        [LocalizableDescription("idsFiveDotOne")]
        Channel_5_1 = 6,
        [LocalizableDescription("idsStereo")]
        Channel_Stereo = 2,
        [LocalizableDescription("idsMono")]
        Channel_Mono = 1,
        OriginalFromMedia = KeepOriginal,
        SourceNumChannels = KeepOriginal,
        Mono = Channel_Mono,
        Stereo = Channel_Stereo,
        Surround5_1 = Channel_5_1,
        Surround7_1 = Channel_8,
    }

    /// <summary>
    /// Unknown (0) through SLS (22) are distinct codecs or pass modes. Every member after SLS is an
    /// alias: Ogg equals Vorbis (18) and MonkeysAudio equals Ape (8).
    /// </summary>
    public enum AudioEncoding
    {
        [LocalizableDescription("idsUnknown")]
        Unknown = 0,
        [LocalizableDescription("idsSelectedaudio")]
        SelectedAudio = 1,
        [LocalizableDescription("idsHDAudioPass")]
        HDAudio = 2,
        [LocalizableDescription("idsAC3pass")]
        Ac3 = 3,
        [Description("AAC")]
        Aac = 4,
        [LocalizableDescription("idsAacParametricStereo")]
        AacParametricStereo = 5,
        [Description("AMR")]
        Amr = 6,
        [Description("AIFF")]
        Aiff = 7,
        [Description("Monkey's Audio")]
        Ape = 8,
        [Description("LC-AAC")]
        LCAac = 9,
        [Description("HE-AAC")]
        HEAac = 10,
        [Description("LPCM")]
        Lpcm = 11,
        [Description("FLAC")]
        Flac = 12,
        [Description("MPEG-1 Audio Layer II")]
        Mp2 = 13,
        [Description("MP3")]
        Mp3 = 14,
        [Description("HD-AAC")]
        HDAac = 15,
        [Description("MP3HD")]
        Mp3HD = 16,
        [Description("MP3Pro")]
        Mp3Pro = 17,
        [Description("Ogg Vorbis")]
        Vorbis = 18,
        [Description("WAVE")]
        Wave = 19,
        [Description("WMA")]
        Wma = 20,
        [Description("DTS")]
        Dts = 21,
        [Description("MPEG-4 SLS")]
        SLS = 22,
        Unset = Unknown,
        SourceEncoder = SelectedAudio,
        AAC = Aac,
        LcAac = LCAac,
        HeAac = HEAac,
        PsAac = AacParametricStereo,
        MP3 = Mp3,
        MP3Pro = Mp3Pro,
        MonkeysAudio = Ape,
        Ogg = Vorbis,
        WindowsMedia = Wma,
    }

    /// <summary>
    /// Values are in hertz and descriptions are in kilohertz, so 44100 shows "44.1".
    /// </summary>
    public enum AudioSamplingRate
    {
        [LocalizableDescription("idsUnknown")]
        Unknown = -1,
        [LocalizableDescription("idsAutomatic")]
        KeepOriginal = 0,
        [Description("44.1")]
        SamplingRate_44100 = 44100,
        [Description("48.0")]
        SamplingRate_48000 = 48000,
        IdenticalAsSource = KeepOriginal,
    }

    /// <summary>
    /// Vbr and VBR1 both alias VBR (3), so parsing any of the three names yields the same value.
    /// </summary>
    public enum BitrateMode
    {
        [LocalizableDescription("idsUnknown")]
        Unknown = 0,
        [LocalizableDescription("idsABR")]
        ABR = 1,
        [LocalizableDescription("idsCBR")]
        CBR = 2,
        [LocalizableDescription("idsVBR")]
        VBR = 3,
        [LocalizableDescription("idsQualityBased")]
        QualityBased = 4,
        [LocalizableDescription("idsCQP")]
        CQP = 5,
        Vbr = VBR,
        VBR1 = VBR,
    }

    /// <summary>
    /// NMMOV is shown as "MOV". MP4_MPEG4 aliases Mp4 (11), and MPEG2_PS and MPEGPS both alias Mpg
    /// (8).
    /// </summary>
    public enum ContainerFormats
    {
        [LocalizableDescription("idsUnknown")]
        Unknown = 0,
        [Description("3GP")]
        ThreeGP = 1,
        [Description("AIFF")]
        Aiff = 2,
        [Description("Monkey's Audio")]
        Ape = 3,
        [Description("AVI")]
        Avi = 4,
        [Description("FLAC")]
        Flac = 5,
        [Description("FLV")]
        Flv = 6,
        [Description("MKV")]
        Mkv = 7,
        [Description("MPG")]
        Mpg = 8,
        [Description("MP3")]
        Mp3 = 9,
        [Description("M4A")]
        M4A = 10,
        [Description("MP4")]
        Mp4 = 11,
        [Description("OGG")]
        Ogg = 12,
        [Description("WAV")]
        Wav = 13,
        [Description("WMV")]
        Wmv = 14,
        [Description("WMA")]
        Wma = 15,
        [Description("MOV")]
        NMMOV = 16,
        MP4_MPEG4 = Mp4,
        MPEG2_PS = Mpg,
        MPEGPS = Mpg,
    }

    /// <summary>
    /// Interlace and Frame2Field are declared after the aliases but take the next values, 8 and 9.
    /// AutoDetect equals Automatic (7) and AdaptiveHQ equals MotionAdaptive (6).
    /// </summary>
    public enum Deinterlacing
    {
        [LocalizableDescription("idsUnknown")]
        Unknown = 0,
        [LocalizableDescription("idsNoneMode")]
        None = 1,
        [LocalizableDescription("idsWeave")]
        Weave = 2,
        [LocalizableDescription("idsBlend")]
        Blend = 3,
        [LocalizableDescription("idsInterpolate")]
        Interpolate = 4,
        [LocalizableDescription("idsInterpolateAdaptive")]
        InterpolateAdaptive = 5,
        [LocalizableDescription("idsMotionAdaptive")]
        MotionAdaptive = 6,
        [LocalizableDescription("idsAutomatic")]
        Automatic = 7,
        AutoDetect = Automatic,
        AdaptiveHQ = MotionAdaptive,
        [LocalizableDescription("idsInterlace")]
        Interlace = 8,
        [LocalizableDescription("idsFrame2Field")]
        Frame2Field = 9,
    }

    /// <summary>
    /// Only one and two passes are defined, so the numeric value of a known member is its pass
    /// count.
    /// </summary>
    public enum EncodingPassValues
    {
        [LocalizableDescription("idsUnknown")]
        Unknown = 0,
        [LocalizableDescription("idsEncodingPassFast")]
        OnePassEncoding = 1,
        [LocalizableDescription("idsEncodingPassHigh")]
        TwoPassEncoding = 2,
    }

    /// <summary>
    /// FramePlacement carries no descriptions, so it has no display text of its own. Its numbering
    /// differs from AspectSelection: Stretch is 2 here but 3 there, so casting between the two
    /// changes the meaning.
    /// </summary>
    public enum FramePlacement
    {
        Unknown = 0,
        Letterbox = 1,
        Stretch = 2,
        PanAndScan = 3,
    }

    /// <summary>
    /// Values above 1 are frames per second times 1000: FrameRate_29970 is 29.970 fps, found by
    /// dividing by 1000.0. OriginalFromMedia aliases KeepOriginal (0).
    /// </summary>
    public enum FrameRate
    {
        [LocalizableDescription("idsUnknown")]
        Unknown = -1,
        [LocalizableDescription("idsAutomatic")]
        KeepOriginal = 0,
        [LocalizableDescription("idsCustom")]
        Custom = 1,
        [Description("15.000")]
        FrameRate_15000 = 15000,
        [Description("23.976")]
        FrameRate_23976 = 23976,
        [Description("24.000")]
        FrameRate_24000 = 24000,
        [Description("25.000")]
        FrameRate_25000 = 25000,
        [Description("29.970")]
        FrameRate_29970 = 29970,
        [Description("30.000")]
        FrameRate_30000 = 30000,
        [Description("50.000")]
        FrameRate_50000 = 50000,
        [Description("60.000")]
        FrameRate_60000 = 60000,
        OriginalFromMedia = KeepOriginal,
    }

    /// <summary>
    /// Only the three vendor members carry descriptions. None, Any and Default have no display
    /// text.
    /// </summary>
    public enum HardwareAccelerationMode
    {
        None = 0,
        [Description("Nvidia CUDA")]
        Nvidia = 1,
        [Description("Intel QuickSync")]
        Intel = 2,
        [Description("AMD AppSDK")]
        ATI = 3,
        Any = 4,
        Default = 5,
    }

    /// <summary>
    /// Sized members hold the target in megabytes, matching their labels: Two_GB is 2048 and One_GB
    /// is 1024. None (-2) and Unknown (-1) sit below Custom (0). Min and ProfileMin alias those
    /// two, so Min is the lowest value in the enum.
    /// </summary>
    public enum OutputFitToTargetSize
    {
        [LocalizableDescription("idsNone")]
        None = -2,
        [LocalizableDescription("idsUnknown")]
        Unknown = -1,
        Custom = 0,
        [Description("Dual Layer DVD (8,5 GB)")]
        DVD9 = 8089,
        [Description("DVD (4,5 GB)")]
        DVD5 = 4403,
        [Description("4 GB (FAT32)")]
        FAT32 = 4092,
        [Description("2 GB")]
        Two_GB = 2048,
        [Description("1 GB")]
        One_GB = 1024,
        [Description("512 MB")]
        FiveOneTwo_MB = 512,
        [Description("128 MB")]
        OneTwoEight_MB = 128,
        [Description("64 MB")]
        SixFour_MB = 64,
        [Description("CD-R 74 (14,7 MB)")]
        T14_7MB = 14,
        Min = None,
        ProfileMin = Unknown,
    }

    /// <summary>
    /// Values 1 to 6 are the distinct modes, and CustomDisc is 9, so 7 and 8 are unused. Every
    /// other name after SetQuality is an alias: FitToMaxSize, FitToCdSize and FitToTargetSize all
    /// equal FitToTarget (1).
    /// </summary>
    public enum OutputSizeTypes
    {
        [LocalizableDescription("idsUnknown")]
        Unknown = 0,
        [LocalizableDescription("idsFitToTargetSubTitle")]
        FitToTarget = 1,
        [LocalizableDescription("idsVeryGoodQuality")]
        VeryGood = 2,
        [LocalizableDescription("idsGoodQuality")]
        Good = 3,
        [LocalizableDescription("idsModerateQuality")]
        Moderate = 4,
        [LocalizableDescription("idsLowQuality")]
        Low = 5,
        [LocalizableDescription("idsSetQuality")]
        SetQuality = 6,
        FitToMaxSize = FitToTarget,
        FitToCdSize = FitToTarget,
        CustomDisc = 9,
        UserDefined = SetQuality,
        MinMovieSize = Low,
        HighMovieSize = Moderate,
        Film = Good,
        MaxMovieSize = VeryGood,
        FitToTargetSize = FitToTarget,
        Quality = SetQuality,
    }

    /// <summary>
    /// Uses the same megabyte scheme as OutputFitToTargetSize, plus CDR_80 at 700. DoNotSplit (-2)
    /// is the lowest value and Min aliases it. DVDDL aliases DVD9 (8089).
    /// </summary>
    public enum OutputSplitSize
    {
        [LocalizableDescription("idsUnknown")]
        Unknown = -1,
        Custom = 0,
        [Description("Dual Layer DVD (8,5 GB)")]
        DVD9 = 8089,
        [Description("DVD (4,5 GB)")]
        DVD5 = 4403,
        [Description("4 GB (FAT32)")]
        FAT32 = 4092,
        [Description("2 GB")]
        Two_GB = 2048,
        [Description("1 GB")]
        One_GB = 1024,
        [Description("CD-R 80 (700 MB)")]
        CDR_80 = 700,
        [LocalizableDescription("idsDoNotSplit")]
        DoNotSplit = -2,
        DVDDL = DVD9,
        Min = DoNotSplit,
    }

    /// <summary>
    /// Reported by IEncoderProperty.Restriction to tell how a property's accepted values are given.
    /// Discrete aliases List (0) and Free aliases Infinite (2), while None takes 3.
    /// </summary>
    public enum PropertyRestriction
    {
        List = 0,
        Range = 1,
        Infinite = 2,
        Discrete = List,
        Free = Infinite,
        None = 3,
    }

    /// <summary>
    /// Unknown is 0, and each method from 1 to 7 has its own value and resource key.
    /// </summary>
    public enum ResizingMethod
    {
        [LocalizableDescription("idsUnknown")]
        Unknown = 0,
        [LocalizableDescription("idsBilinear")]
        Bilinear = 1,
        [LocalizableDescription("idsBicubic")]
        Bicubic = 2,
        [LocalizableDescription("idsLanczos")]
        Lanczos = 3,
        [LocalizableDescription("idsSimpleBilinear")]
        SimpleBilinear = 4,
        [LocalizableDescription("idsSimpleBicubic")]
        SimpleBicubic = 5,
        [LocalizableDescription("idsSimpleLanczos")]
        SimpleLanczos = 6,
        [LocalizableDescription("idsSuperresolution")]
        Superresolution = 7,
    }
}
