/*
 * Shared enumerations for media sources, job and progress states, log priority, cropping and
 * stream extensions. MediaSourceType is a bit-flag set whose composite members combine the base
 * bits. The other enums are plain value lists, several with alias members that share a value with
 * another member.
 */
using System;
using System.ComponentModel;

namespace Ellemex.Recode.CommonContracts
{
    public enum AudioExtension
    {
        Unknown = 0,
        Normal = 1,
        VisuallyImpaired = 2,
        DirectorsComment1 = 3,
        DirectorsComment2 = 4,
    }

    /// <summary>
    /// SameAsSource (0) is the value of an unset field of this type. The ratio members carry
    /// literal labels.
    /// </summary>
    public enum CropAspectRatio
    {
        [LocalizableDescription("idsSameAsSource")]
        SameAsSource = 0,
        [LocalizableDescription("idsNone")]
        None = 1,
        [Description("4:3")]
        AR4_3 = 2,
        [Description("16:9")]
        AR16_9 = 3,
        [Description("16:10")]
        AR16_10 = 4,
        [Description("21:9")]
        AR21_9 = 5,
    }

    public enum CropMode
    {
        [LocalizableDescription("idsCustom")]
        Custom = 0,
        [LocalizableDescription("idsAutomatic")]
        Automatic = 1,
    }

    public enum DvdCategoryType
    {
        Unknown = 0,
        Menus = 1,
        MainMovies = 2,
        Extras = 3,
        Unreferenced = 4,
        TopLevel = 5,
    }

    [Flags]
    public enum MediaSourceType
    {
        Unknown = 0,
        AudioCD = 1,
        DVD = 2,
        BD = 4,
        AVCHD = 8,
        VideoFile = 16,
        AudioFile = 32,
        /// <summary>
        /// BD_AVCHD is 4 | 8 = 12, and Any is 63, which covers the six base bits 1 through 32.
        /// </summary>
        BD_AVCHD = 12,
        Any = 63,
        // Names the Recode program uses for the same kinds, and kinds outside Any.
        Dvd = DVD,
        Video_DVD = DVD,
        BluRay = BD,
        DiscBd = BD,
        DiscBdRE = BD,
        CD = AudioCD,
        // Any video source (discs and video files): the video list asks for it, and the path
        // scanner tells its discs from its files.
        Video = DVD | BD | AVCHD | VideoFile,
        VIDEO = VideoFile,
        LocalVideo = VideoFile,
        MediaFile = VideoFile,
        Movie = VideoFile,
        Audio = AudioFile,
        LocalAudio = AudioFile,
        MusicOnly = AudioFile,
        /// <summary>
        /// Values from 64 up lie outside Any, so masking such a value with Any gives Unknown (0).
        /// For example, Folder &amp; Any is 0.
        /// </summary>
        Folder = 64,
        Unsupported = 128,
        LiveDevice = 256,
        Disc = 512,
        PhysicalDrive = 1024,
        File = 2048,
        PTO = 4096,
        POL = 8192,
        BluRayVideo = 16384,
    }

    /// <summary>
    /// Values rise with severity, so a threshold filter can compare them numerically: PRIO_WARNING
    /// (3) and above are warnings or worse.
    /// </summary>
    public enum MessagePriority
    {
        PRIO_TRACE = 0,
        PRIO_DEBUG = 1,
        PRIO_INFO = 2,
        PRIO_WARNING = 3,
        PRIO_ERROR = 4,
        PRIO_FATAL = 5,
    }

    /// <summary>
    /// ProgressState is numbered differently from ProgressedOperationResult: Finished is 2 here but
    /// 3 there, so converting between the two by cast changes the meaning.
    /// </summary>
    public enum ProgressState
    {
        Unknown = 0,
        Started = 1,
        Finished = 2,
        Aborted = 3,
        Failed = 4,
    }

    public enum ProgressSubType
    {
        Unknown = 0,
        Analysis = 1,
    }

    public enum ProgressType
    {
        Unknown = 0,
        Import = 1,
        DeepAnalysis = 2,
        Recode = 3,
    }

    public enum QualityDistribution
    {
        BestQualityToMain = 0,
        EvenQuality = 1,
        BestQualityToExtras = 2,
    }

    /// <summary>
    /// Values are identifiers, not lifecycle order. Draft (5) and New (7) come after Done (4), so
    /// numeric comparisons do not express progress.
    /// </summary>
    public enum RecodeJobState
    {
        InQueue = 0,
        InProgress = 1,
        Paused = 2,
        Failed = 3,
        Done = 4,
        Draft = 5,
        Stopped = 6,
        New = 7,
        Preparing = 8,
        ReadyToStart = 9,
        ReadyToProcess = 10,
        ImportingMediaFinished = 11,
        WaitingForResourcesInQueue = 12,
    }

    /// <summary>
    /// Disabled and Denied alias LimNoHidden (0), and NotAllowedError aliases LimNo (1). Granted,
    /// Allowed and Available alias LimOK (2). Advertise (3) is the only further state.
    /// </summary>
    public enum RecodeLimitationState
    {
        LimNoHidden = 0,
        LimNo = 1,
        LimOK = 2,
        Disabled = LimNoHidden,
        Denied = LimNoHidden,
        NotAllowedError = LimNo,
        Granted = LimOK,
        Allowed = LimOK,
        Available = LimOK,
        Advertise = 3,
    }

    public enum SubtitleExtension
    {
        Unknown = 0,
        Normal = 1,
        Big = 2,
        Children = 3,
        ClosedNormal = 4,
        ClosedBig = 5,
        ClosedChildren = 6,
        Forced = 7,
        DirectorsCommentNormal = 8,
        DirectorsCommentBig = 9,
        DirectorsCommentChildren = 10,
        /// <summary>
        /// None aliases Unknown (0), which is also the value of an unset field.
        /// </summary>
        None = Unknown,
    }

    public enum VideoScanType
    {
        Unknown = 0,
        Progressive = 1,
        Interlaced = 2,
    }
}
