/*
 * COM-visible flag set in which each member has its own bit, grouped into thumbnail state, media
 * kind, extraction result and processing markers, so one value can report several facts;
 * GetThumbnailsWithCourseInfo takes it by ref.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
    [SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames"),
    Flags,
    ComVisible(true),
    Guid("8DA9056A-DE3C-4C37-A0D9-0BB287207145")]
    public enum GtnpCourse
    {
        None = 0,
        ThumbnailFileExists = 0x00000001,
        ThumbnailFileIsHereAndCurrent = 0x00000002,
        PoisonedInGmds = 0x00000004,

        MediaKindUnspecified = 0x00000008,
        MediaKindPicture = 0x00000010,
        MediaKindMusic = 0x00000020,
        MediaKindVideo = 0x00000040,
        MediaKindOther = 0x00000080,

        /// <summary>
        /// For example ExtractionResultOk combined with MediaKindPicture gives 0x110.
        /// </summary>
        ExtractionResultOk = 0x00000100,
        ExtractionResultNoAccess = 0x00000200,
        ExtractionResultPoisoned = 0x00000400,
        Extraction = 0x00001000,
        OutOfProcess = 0x00002000,
        DiffIsMultipleOfOneHour = 0x00004000,
        Failed2GetUriFromSourceId = 0x00008000,
    }
}
