/*
 * Gives each predefined property key a fixed integer code and, through MetadataIdMapping, ties
 * most keys to a dotted metadata id string plus an extraction level. The enum is ComVisible with a
 * fixed Guid, so these integers are what COM callers hold, and changing a code changes what
 * existing callers mean by it. An id string alone does not pick out one key, because some ids
 * appear twice: once at ExtractionLevel.Fast and once at ExtractionLevel.Thorough. Only the pair
 * of id and level tells those keys apart. None and NotSpecified carry no mapping. Codes rise in
 * declaration order from 1 to 196, except NotSpecified, which is -1.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
    /// <summary>
    /// Defines the predefined property keys.
    /// </summary>
    [Guid("0C4173B2-1606-43A6-B18B-F45F8EBF1BE0")]
    [ComVisible(true)]
    public enum PredefinedPropertyKey
    {
        /// <summary>
        /// None is 0, which is also the default value of any uninitialized PredefinedPropertyKey
        /// field. It has no MetadataIdMapping, so reading that attribute from it by reflection
        /// finds nothing.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// Each mapping pairs an id under the NMDS.MetaData prefix with an extraction level. The
        /// code and the id are both written out, so renaming a member or moving a line changes
        /// neither of them.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.Album", ExtractionLevel.Fast)]
        Album = 0x01,
        [MetadataIdMapping("NMDS.MetaData.AlbumArtist", ExtractionLevel.Fast)]
        AlbumArtist = 2,
        [MetadataIdMapping("NMDS.MetaData.DiscNumber", ExtractionLevel.Fast)]
        DiscNumber = 3,
        [MetadataIdMapping("NMDS.MetaData.Comment", ExtractionLevel.Fast)]
        Comment = 4,
        [MetadataIdMapping("NMDS.MetaData.Summary", ExtractionLevel.Fast)]
        Summary = 5,
        [MetadataIdMapping("NMDS.MetaData.Keywords", ExtractionLevel.Fast)]
        Keywords = 6,
        [MetadataIdMapping("NMDS.MetaData.Creator", ExtractionLevel.Fast)]
        Creator = 7,
        [MetadataIdMapping("NMDS.MetaData.Genre", ExtractionLevel.Fast)]
        Genre = 8,
        [MetadataIdMapping("NMDS.MetaData.ProductionYear", ExtractionLevel.Fast)]
        ProductionYear = 9,
        [MetadataIdMapping("NMDS.MetaData.ReleaseDate", ExtractionLevel.Fast)]
        ReleaseDate = 10,
        [MetadataIdMapping("NMDS.MetaData.Title", ExtractionLevel.Fast)]
        Title = 11,
        /// <summary>
        /// The id spells SubTitle while the member is Subtitle. Casing differs in several other
        /// places too, such as FreeDBId and FreeDBID, Homepage and HomePage, and Bitrate and
        /// BitRate. An id therefore cannot be rebuilt from the member name and has to be read from
        /// the attribute.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.SubTitle", ExtractionLevel.Fast)]
        Subtitle = 12,
        [MetadataIdMapping("NMDS.MetaData.TitleOrFileName", ExtractionLevel.Fast)]
        TitleOrFileName = 13,
        [MetadataIdMapping("NMDS.MetaData.FileName", ExtractionLevel.Fast)]
        FileName = 14,
        [MetadataIdMapping("NMDS.MetaData.FileExtension", ExtractionLevel.Fast)]
        FileExtension = 15,
        /// <summary>
        /// The _Deprecated members keep their codes and their mappings like any other key. The
        /// SuppressMessage attribute only silences the CA1707 underscore rule during code analysis
        /// and changes nothing at run time.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [MetadataIdMapping("NMDS.MetaData.ParentURI", ExtractionLevel.Fast)]
        ParentURI_Deprecated = 16,
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [MetadataIdMapping("NMDS.MetaData.ParentFolderName", ExtractionLevel.Fast)]
        ParentFolderName_Deprecated = 17,
        [MetadataIdMapping("NMDS.MetaData.IsDirectory", ExtractionLevel.Fast)]
        IsDirectory = 18,
        [MetadataIdMapping("NMDS.MetaData.TrackNumber", ExtractionLevel.Fast)]
        TrackNumber = 19,
        [MetadataIdMapping("NMDS.MetaData.FreeDBID", ExtractionLevel.Fast)]
        FreeDBId = 20,
        /// <summary>
        /// The id ends in FileID while the member ends in FileId, which is one more reason to take
        /// ids from the attribute and not from the member name.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.GracenoteFileID", ExtractionLevel.Fast)]
        GracenoteFileId = 21,
        [MetadataIdMapping("NMDS.MetaData.GracenoteExtData", ExtractionLevel.Fast)]
        GracenoteExtData = 22,
        /// <summary>
        /// The four ReplayGain keys (23 to 26) each map to an id whose last segment matches the
        /// member name exactly.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.ReplayGainTrackGain", ExtractionLevel.Fast)]
        ReplayGainTrackGain = 23,
        [MetadataIdMapping("NMDS.MetaData.ReplayGainTrackPeak", ExtractionLevel.Fast)]
        ReplayGainTrackPeak = 24,
        [MetadataIdMapping("NMDS.MetaData.ReplayGainAlbumGain", ExtractionLevel.Fast)]
        ReplayGainAlbumGain = 25,
        [MetadataIdMapping("NMDS.MetaData.ReplayGainAlbumPeak", ExtractionLevel.Fast)]
        ReplayGainAlbumPeak = 26,
        [MetadataIdMapping("NMDS.MetaData.Studio", ExtractionLevel.Fast)]
        Studio = 27,
        [MetadataIdMapping("NMDS.MetaData.Producer", ExtractionLevel.Fast)]
        Producer = 28,
        [MetadataIdMapping("NMDS.MetaData.Director", ExtractionLevel.Fast)]
        Director = 29,
        [MetadataIdMapping("NMDS.MetaData.Actors", ExtractionLevel.Fast)]
        Actors = 30,
        [MetadataIdMapping("NMDS.MetaData.Country", ExtractionLevel.Fast)]
        Country = 31,
        [MetadataIdMapping("NMDS.MetaData.Composer", ExtractionLevel.Fast)]
        Composer = 32,
        [MetadataIdMapping("NMDS.MetaData.TextWriter", ExtractionLevel.Fast)]
        TextWriter = 33,
        [MetadataIdMapping("NMDS.MetaData.OriginalArtist", ExtractionLevel.Fast)]
        OriginalArtist = 34,
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [MetadataIdMapping("NMDS.MetaData.OriginalFile", ExtractionLevel.Fast)]
        OriginalFile_Deprecated = 35,
        [MetadataIdMapping("NMDS.MetaData.OriginalReleaseYear", ExtractionLevel.Fast)]
        OriginalReleaseYear = 36,
        [MetadataIdMapping("NMDS.MetaData.OriginalTextWriter", ExtractionLevel.Fast)]
        OriginalTextWriter = 37,
        [MetadataIdMapping("NMDS.MetaData.OriginalTitle", ExtractionLevel.Fast)]
        OriginalTitle = 38,
        /// <summary>
        /// Keys 39 to 44 form a group whose ids end in WWW, with the member names matching those
        /// ids letter for letter.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.OfficialWWW", ExtractionLevel.Fast)]
        OfficialWWW = 39,
        [MetadataIdMapping("NMDS.MetaData.OfficialRadioStationWWW", ExtractionLevel.Fast)]
        OfficialRadioStationWWW = 40,
        [MetadataIdMapping("NMDS.MetaData.OfficialStudioWWW", ExtractionLevel.Fast)]
        OfficialStudioWWW = 41,
        [MetadataIdMapping("NMDS.MetaData.OfficialArtistWWW", ExtractionLevel.Fast)]
        OfficialArtistWWW = 42,
        [MetadataIdMapping("NMDS.MetaData.OfficialAudioFileWWW", ExtractionLevel.Fast)]
        OfficialAudioFileWWW = 43,
        [MetadataIdMapping("NMDS.MetaData.OfficialAudioSourceWWW", ExtractionLevel.Fast)]
        OfficialAudioSourceWWW = 44,
        [MetadataIdMapping("NMDS.MetaData.Category", ExtractionLevel.Fast)]
        Category = 45,
        [MetadataIdMapping("NMDS.MetaData.MimeType", ExtractionLevel.Fast)]
        MimeType = 46,
        [MetadataIdMapping("NMDS.MetaData.UPnPMediaClass", ExtractionLevel.Fast)]
        UPnPMediaClass = 47,
        [MetadataIdMapping("NMDS.MetaData.DLNAProfileName", ExtractionLevel.Fast)]
        DLNAProfileName = 48,
        /// <summary>
        /// DurationEstimated (49) and DurationExact (50) share the id NMDS.MetaData.DurationPrecise
        /// and differ only in level, Fast here and Thorough on the next key. A lookup by id string
        /// alone would match both, so the level has to be part of the match.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.DurationPrecise", ExtractionLevel.Fast)]
        DurationEstimated = 49,
        [MetadataIdMapping("NMDS.MetaData.DurationPrecise", ExtractionLevel.Thorough)]
        DurationExact = 50,
        /// <summary>
        /// Bitrate, MinBitrate and MaxBitrate (51 to 53) use the same ids as BitrateExact,
        /// MinBitrateExact and MaxBitrateExact (175 to 177). As with the duration pair, the only
        /// thing that separates each pair is Fast versus Thorough.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.BitRate", ExtractionLevel.Fast)]
        Bitrate = 51,
        [MetadataIdMapping("NMDS.MetaData.MinBitRate", ExtractionLevel.Fast)]
        MinBitrate = 52,
        [MetadataIdMapping("NMDS.MetaData.MaxBitRate", ExtractionLevel.Fast)]
        MaxBitrate = 53,
        [MetadataIdMapping("NMDS.MetaData.TVFormat", ExtractionLevel.Fast)]
        TVFormat = 54,
        /// <summary>
        /// FrameRate (55) shares NMDS.MetaData.FrameRate with FrameRateExact (178) and is the Fast
        /// half of that pair.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.FrameRate", ExtractionLevel.Fast)]
        FrameRate = 55,
        [MetadataIdMapping("NMDS.MetaData.Interlaced", ExtractionLevel.Fast)]
        Interlaced = 56,
        [MetadataIdMapping("NMDS.MetaData.SamplingRate", ExtractionLevel.Fast)]
        SamplingRate = 57,
        [MetadataIdMapping("NMDS.MetaData.SampleSize", ExtractionLevel.Fast)]
        SampleSize = 58,
        [MetadataIdMapping("NMDS.MetaData.Resolution", ExtractionLevel.Fast)]
        Resolution = 59,
        [MetadataIdMapping("NMDS.MetaData.AspectRatio", ExtractionLevel.Fast)]
        AspectRatio = 60,
        [MetadataIdMapping("NMDS.MetaData.ColorDepth", ExtractionLevel.Fast)]
        ColorDepth = 61,
        [MetadataIdMapping("NMDS.MetaData.NumberOfIndexedColorsUsed", ExtractionLevel.Fast)]
        NumberOfIndexedColorsUsed = 62,
        [MetadataIdMapping("NMDS.MetaData.NumberOfChannels", ExtractionLevel.Fast)]
        NumberOfChannels = 63,
        [MetadataIdMapping("NMDS.MetaData.ContainerFormat", ExtractionLevel.Fast)]
        ContainerFormat = 64,
        [MetadataIdMapping("NMDS.MetaData.NumberOfStreams", ExtractionLevel.Fast)]
        NumberOfStreams = 65,
        [MetadataIdMapping("NMDS.MetaData.NumberOfVideoStreams", ExtractionLevel.Fast)]
        NumberOfVideoStreams = 66,
        [MetadataIdMapping("NMDS.MetaData.NumberOfAudioStreams", ExtractionLevel.Fast)]
        NumberOfAudioStreams = 67,
        [MetadataIdMapping("NMDS.MetaData.NumberOfImageStreams", ExtractionLevel.Fast)]
        NumberOfImageStreams = 68,
        [MetadataIdMapping("NMDS.MetaData.NumberOfSlideShowStreams", ExtractionLevel.Fast)]
        NumberOfSlideshowStreams = 69,
        [MetadataIdMapping("NMDS.MetaData.StreamNumber", ExtractionLevel.Fast)]
        StreamNumber = 70,
        [MetadataIdMapping("NMDS.MetaData.OriginalStreamNumber", ExtractionLevel.Fast)]
        OriginalStreamNumber = 71,
        [MetadataIdMapping("NMDS.MetaData.StreamType", ExtractionLevel.Fast)]
        StreamType = 72,
        [MetadataIdMapping("NMDS.MetaData.StreamFormat", ExtractionLevel.Fast)]
        StreamFormat = 73,
        [MetadataIdMapping("NMDS.MetaData.CreationTime", ExtractionLevel.Fast)]
        CreationTime = 74,
        [MetadataIdMapping("NMDS.MetaData.CreationTime@Ticks", ExtractionLevel.Fast)]
        CreationTimeTicks = 75,
        [MetadataIdMapping("NMDS.MetaData.ModificationTime", ExtractionLevel.Fast)]
        ModificationTime = 76,
        [MetadataIdMapping("NMDS.MetaData.NumberOfTracks", ExtractionLevel.Fast)]
        NumberOfTracks = 77,
        /// <summary>
        /// Like the other _Deprecated keys, 78 and 79 stay numbered and mapped. Removing them would
        /// leave gaps that COM callers could still send.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [MetadataIdMapping("NMDS.MetaData.OriginalURI", ExtractionLevel.Fast)]
        OriginalURI_Deprecated = 78,
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [MetadataIdMapping("NMDS.MetaData.SourceURIRelative", ExtractionLevel.Fast)]
        SourceURIRelative_Deprecated = 79,
        [MetadataIdMapping("NMDS.MetaData.FreeContent", ExtractionLevel.Fast)]
        FreeContent = 80,
        [MetadataIdMapping("NMDS.MetaData.ProtectedContent", ExtractionLevel.Fast)]
        ProtectedContent = 81,
        [MetadataIdMapping("NMDS.MetaData.ProtectionScheme", ExtractionLevel.Fast)]
        ProtectionScheme = 82,
        [MetadataIdMapping("NMDS.MetaData.Unseekable", ExtractionLevel.Fast)]
        Unseekable = 83,
        [MetadataIdMapping("NMDS.MetaData.AsfIndexPresent", ExtractionLevel.Fast)]
        AsfIndexPresent = 84,
        [MetadataIdMapping("NMDS.MetaData.EllemexDigitalAudioProfile", ExtractionLevel.Fast)]
        EllemexDigitalAudioProfile = 85,
        [MetadataIdMapping("NMDS.MetaData.EllemexDigitalVideoProfile", ExtractionLevel.Fast)]
        EllemexDigitalVideoProfile = 86,
        [MetadataIdMapping("NMDS.MetaData.Subject", ExtractionLevel.Fast)]
        Subject = 87,
        [MetadataIdMapping("NMDS.MetaData.Recipients", ExtractionLevel.Fast)]
        Recipients = 88,
        [MetadataIdMapping("NMDS.MetaData.Sender", ExtractionLevel.Fast)]
        Sender = 89,
        [MetadataIdMapping("NMDS.MetaData.JobTitle", ExtractionLevel.Fast)]
        JobTitle = 90,
        [MetadataIdMapping("NMDS.MetaData.Name", ExtractionLevel.Fast)]
        Name = 91,
        [MetadataIdMapping("NMDS.MetaData.Surname", ExtractionLevel.Fast)]
        Surname = 92,
        [MetadataIdMapping("NMDS.MetaData.GivenName", ExtractionLevel.Fast)]
        GivenName = 93,
        [MetadataIdMapping("NMDS.MetaData.MiddleName", ExtractionLevel.Fast)]
        MiddleName = 94,
        [MetadataIdMapping("NMDS.MetaData.HomePage", ExtractionLevel.Fast)]
        Homepage = 95,
        [MetadataIdMapping("NMDS.MetaData.CompanyName", ExtractionLevel.Fast)]
        CompanyName = 96,
        [MetadataIdMapping("NMDS.MetaData.EmailAddresses", ExtractionLevel.Fast)]
        EmailAddresses = 97,
        [MetadataIdMapping("NMDS.MetaData.BusinessFax", ExtractionLevel.Fast)]
        BusinessFax = 98,
        [MetadataIdMapping("NMDS.MetaData.MobilePhone", ExtractionLevel.Fast)]
        MobilePhone = 99,
        [MetadataIdMapping("NMDS.MetaData.BusinessPhone", ExtractionLevel.Fast)]
        BusinessPhone = 100,
        [MetadataIdMapping("NMDS.MetaData.HomePhone", ExtractionLevel.Fast)]
        HomePhone = 101,
        [MetadataIdMapping("NMDS.MetaData.CarPhone", ExtractionLevel.Fast)]
        CarPhone = 102,
        [MetadataIdMapping("NMDS.MetaData.HomeAddress", ExtractionLevel.Fast)]
        HomeAddress = 103,
        [MetadataIdMapping("NMDS.MetaData.BusinessAddress", ExtractionLevel.Fast)]
        BusinessAddress = 104,
        [MetadataIdMapping("NMDS.MetaData.OtherAddress", ExtractionLevel.Fast)]
        OtherAddress = 105,
        [MetadataIdMapping("NMDS.MetaData.StartDate", ExtractionLevel.Fast)]
        StartDate = 106,
        [MetadataIdMapping("NMDS.MetaData.DueDate", ExtractionLevel.Fast)]
        DueDate = 107,
        [MetadataIdMapping("NMDS.MetaData.Completed", ExtractionLevel.Fast)]
        Completed = 108,
        [MetadataIdMapping("NMDS.MetaData.PodcastType", ExtractionLevel.Fast)]
        PodcastType = 109,
        /// <summary>
        /// Cover art is split into four groups (Front, Back, Booklet and Other). Each group has a
        /// Count key followed by MimeType, Image and Description keys whose ids end in .0. Only
        /// index 0 has predefined keys here, so entries past the first in any group have no key in
        /// this enum.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.CoverArtFrontCount", ExtractionLevel.Fast)]
        CoverArtFrontCount = 110,
        [MetadataIdMapping("NMDS.MetaData.CoverArtFrontMimeType.0", ExtractionLevel.Fast)]
        CoverArtFrontMimeType0 = 111,
        [MetadataIdMapping("NMDS.MetaData.CoverArtFrontImage.0", ExtractionLevel.Fast)]
        CoverArtFrontImage0 = 112,
        [MetadataIdMapping("NMDS.MetaData.CoverArtFrontDescription.0", ExtractionLevel.Fast)]
        CoverArtFrontDescription0 = 113,
        [MetadataIdMapping("NMDS.MetaData.CoverArtBackCount", ExtractionLevel.Fast)]
        CoverArtBackCount = 114,
        [MetadataIdMapping("NMDS.MetaData.CoverArtBackMimeType.0", ExtractionLevel.Fast)]
        CoverArtBackMimeType0 = 115,
        [MetadataIdMapping("NMDS.MetaData.CoverArtBackImage.0", ExtractionLevel.Fast)]
        CoverArtBackImage0 = 116,
        [MetadataIdMapping("NMDS.MetaData.CoverArtBackDescription.0", ExtractionLevel.Fast)]
        CoverArtBackDescription0 = 117,
        [MetadataIdMapping("NMDS.MetaData.CoverArtBookletCount", ExtractionLevel.Fast)]
        CoverArtBookletCount = 118,
        [MetadataIdMapping("NMDS.MetaData.CoverArtBookletMimeType.0", ExtractionLevel.Fast)]
        CoverArtBookletMimeType0 = 119,
        [MetadataIdMapping("NMDS.MetaData.CoverArtBookletImage.0", ExtractionLevel.Fast)]
        CoverArtBookletImage0 = 120,
        [MetadataIdMapping("NMDS.MetaData.CoverArtBookletDescription.0", ExtractionLevel.Fast)]
        CoverArtBookletDescription0 = 121,
        [MetadataIdMapping("NMDS.MetaData.CoverArtOtherCount", ExtractionLevel.Fast)]
        CoverArtOtherCount = 122,
        [MetadataIdMapping("NMDS.MetaData.CoverArtOtherMimeType.0", ExtractionLevel.Fast)]
        CoverArtOtherMimeType0 = 123,
        [MetadataIdMapping("NMDS.MetaData.CoverArtOtherImage.0", ExtractionLevel.Fast)]
        CoverArtOtherImage0 = 124,
        [MetadataIdMapping("NMDS.MetaData.CoverArtOtherDescription.0", ExtractionLevel.Fast)]
        CoverArtOtherDescription0 = 125,
        /// <summary>
        /// The chapter group follows the same pattern with its own Count key (126) and index-0
        /// keys, and adds ChapterStart.0 (130) as a fourth per-entry key.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.ChapterCount", ExtractionLevel.Fast)]
        ChapterCount = 126,
        [MetadataIdMapping("NMDS.MetaData.ChapterMimeType.0", ExtractionLevel.Fast)]
        ChapterMimeType0 = 127,
        [MetadataIdMapping("NMDS.MetaData.ChapterImage.0", ExtractionLevel.Fast)]
        ChapterImage0 = 128,
        [MetadataIdMapping("NMDS.MetaData.ChapterDescription.0", ExtractionLevel.Fast)]
        ChapterDescription0 = 129,
        [MetadataIdMapping("NMDS.MetaData.ChapterStart.0", ExtractionLevel.Fast)]
        ChapterStart0 = 130,
        [MetadataIdMapping("NMDS.MetaData.PictureOrientation", ExtractionLevel.Fast)]
        PictureOrientation = 131,
        [MetadataIdMapping("NMDS.MetaData.LensAperture", ExtractionLevel.Fast)]
        LensAperture = 132,
        [MetadataIdMapping("NMDS.MetaData.Brightness", ExtractionLevel.Fast)]
        Brightness = 133,
        [MetadataIdMapping("NMDS.MetaData.ShutterSpeed", ExtractionLevel.Fast)]
        ShutterSpeed = 134,
        [MetadataIdMapping("NMDS.MetaData.FocalLength", ExtractionLevel.Fast)]
        FocalLength = 135,
        [MetadataIdMapping("NMDS.MetaData.ISO12232Speed", ExtractionLevel.Fast)]
        ISO12232Speed = 136,
        [MetadataIdMapping("NMDS.MetaData.CameraModel", ExtractionLevel.Fast)]
        CameraModel = 137,
        [MetadataIdMapping("NMDS.MetaData.CameraManufacturer", ExtractionLevel.Fast)]
        CameraManufacturer = 138,
        [MetadataIdMapping("NMDS.MetaData.ExposureTime", ExtractionLevel.Fast)]
        ExposureTime = 139,
        [MetadataIdMapping("NMDS.MetaData.ExposureBias", ExtractionLevel.Fast)]
        ExposureBias = 140,
        [MetadataIdMapping("NMDS.MetaData.LightSource", ExtractionLevel.Fast)]
        LightSource = 141,
        [MetadataIdMapping("NMDS.MetaData.FlashUsed", ExtractionLevel.Fast)]
        FlashUsed = 142,
        /// <summary>
        /// Keys 143 to 158 map to ids under NMDS.MetaData.Exif, which is a separate set of strings
        /// from the plain ids. ExifFlashUsed (153) and FlashUsed (142) map to different ids, and so
        /// do ExifGPSLatitude (156) and GPSLatitude (182).
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.Exif.ThumbnailFile", ExtractionLevel.Fast)]
        ExifThumbnailFile = 143,
        [MetadataIdMapping("NMDS.MetaData.Exif.ImageTitle", ExtractionLevel.Fast)]
        ExifImageTitle = 144,
        [MetadataIdMapping("NMDS.MetaData.Exif.ImageDescription", ExtractionLevel.Fast)]
        ExifImageDescription = 145,
        [MetadataIdMapping("NMDS.MetaData.Exif.Artist", ExtractionLevel.Fast)]
        ExifArtist = 146,
        [MetadataIdMapping("NMDS.MetaData.Exif.DateTime", ExtractionLevel.Fast)]
        ExifDateTime = 147,
        [MetadataIdMapping("NMDS.MetaData.Exif.DateTimeOriginal", ExtractionLevel.Fast)]
        ExifDateTimeOriginal = 148,
        [MetadataIdMapping("NMDS.MetaData.Exif.ExposureProgram", ExtractionLevel.Fast)]
        ExifExposureProgram = 149,
        [MetadataIdMapping("NMDS.MetaData.Exif.ColorSpace", ExtractionLevel.Fast)]
        ExifColorSpace = 150,
        [MetadataIdMapping("NMDS.MetaData.Exif.ImageWidth", ExtractionLevel.Fast)]
        ExifImageWidth = 151,
        [MetadataIdMapping("NMDS.MetaData.Exif.ImageHeight", ExtractionLevel.Fast)]
        ExifImageHeight = 152,
        [MetadataIdMapping("NMDS.MetaData.Exif.FlashUsed", ExtractionLevel.Fast)]
        ExifFlashUsed = 153,
        [MetadataIdMapping("NMDS.MetaData.Exif.WhiteBalance", ExtractionLevel.Fast)]
        ExifWhiteBalance = 154,
        [MetadataIdMapping("NMDS.MetaData.Exif.GPSLatitudeRef", ExtractionLevel.Fast)]
        ExifGPSLatitudeRef = 155,
        [MetadataIdMapping("NMDS.MetaData.Exif.GPSLatitude", ExtractionLevel.Fast)]
        ExifGPSLatitude = 156,
        [MetadataIdMapping("NMDS.MetaData.Exif.GPSLongitudeRef", ExtractionLevel.Fast)]
        ExifGPSLongitudeRef = 157,
        [MetadataIdMapping("NMDS.MetaData.Exif.GPSLongitude", ExtractionLevel.Fast)]
        ExifGPSLongitude = 158,
        /// <summary>
        /// This suppression spans two lines and names Dir as the flagged word. Like the others, it
        /// only quiets a code-analysis rule.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly",
          MessageId = "Dir")]
        [MetadataIdMapping("NMDS.MetaData.DirEntryAttributes", ExtractionLevel.Fast)]
        DirEntryAttributes = 159,
        [MetadataIdMapping("NMDS.MetaData.FileSizeInBytes", ExtractionLevel.Fast)]
        FileSizeInBytes = 160,
        [MetadataIdMapping("NMDS.MetaData.CodecVersionInfo", ExtractionLevel.Fast)]
        CodecVersionInfo = 161,
        /// <summary>
        /// This key adds a fifth index-0 key to the CoverArtOther group but sits apart from 122 to
        /// 125, at the next code in the sequence. Its id ends in ID while the member ends in Id.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.CoverArtOtherID.0", ExtractionLevel.Fast)]
        CoverArtOtherId0 = 162,

        /// <summary>
        /// CommentLanguage (163) is the last key before a run of NMDS.UserData ids at 164 to 169.
        /// Those ids use a different prefix from the NMDS.MetaData ids used above.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.CommentLanguage", ExtractionLevel.Fast)]
        CommentLanguage = 163,

        // ##Team PROPERTIES_CLEANUP owns the following entry. Please be careful when modifying it.
        [MetadataIdMapping("NMDS.UserData.FirstIndexedTime", ExtractionLevel.Fast)]
        UserDataFirstIndexedTime = 164,
        // ##Team PROPERTIES_CLEANUP owns the following entry. Please be careful when modifying it.
        [MetadataIdMapping("NMDS.UserData.LastIndexedTime", ExtractionLevel.Fast)]
        UserDataLastIndexedTime = 165,
        // ##Team PROPERTIES_CLEANUP owns the following entry. Please be careful when modifying it.
        [MetadataIdMapping("NMDS.UserData.AccessTime", ExtractionLevel.Fast)]
        UserDataAccessTime = 166,
        // ##Team PROPERTIES_CLEANUP owns the following entry. Please be careful when modifying it.
        [MetadataIdMapping("NMDS.UserData.Rating", ExtractionLevel.Fast)]
        UserDataRating = 167,
        // ##Team PROPERTIES_CLEANUP owns the following entry. Please be careful when modifying it.
        [MetadataIdMapping("NMDS.UserData.HeadwordList", ExtractionLevel.Fast)]
        UserDataHeadwordList = 168,
        // ##Team PROPERTIES_CLEANUP owns the following entry. Please be careful when modifying it.
        [MetadataIdMapping("NMDS.UserData.TimesPlayedBack", ExtractionLevel.Fast)]
        UserDataTimesPlayedBack = 169,

        // ##Team ABRA owns this entry. Please be careful when modifying it.
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly",
          MessageId = "ID", Justification = "name created automatically from SMC")]
        [MetadataIdMapping("NMDS.MetaData.WMCollectionID", ExtractionLevel.Fast)]
        WMCollectionID = 170,
        /// <summary>
        /// ExifRatingPercent (171) maps to an NMDS.MetaData.Exif id. The keys around it mix
        /// prefixes: 170 uses NMDS.MetaData, while 164 to 169 and 172 use NMDS.UserData.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.Exif.RatingPercent", ExtractionLevel.Fast)]
        ExifRatingPercent = 171,
        // ##Team ABRA owns this entry. Please be careful when modifying it.
        [MetadataIdMapping("NMDS.UserData.AlbumList", ExtractionLevel.Fast)]
        UserDataAlbumList = 172,

        // ##Team REVIVE STRAND owns the following entries. Please be careful when modifying them.
        [MetadataIdMapping("NMDS.MetaData.FourCC", ExtractionLevel.Fast)]
        FourCC = 173,
        /// <summary>
        /// FormatTag (174) is a Fast key with its own id, so unlike the Exact keys after it, it has
        /// no twin elsewhere in the enum.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.FormatTag", ExtractionLevel.Fast)]
        FormatTag = 174,
        /// <summary>
        /// Keys 175 to 178 are Thorough twins of Bitrate (51), MinBitrate (52), MaxBitrate (53) and
        /// FrameRate (55). Each one reuses its twin's id exactly.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.BitRate", ExtractionLevel.Thorough)]
        BitrateExact = 175,
        [MetadataIdMapping("NMDS.MetaData.MinBitRate", ExtractionLevel.Thorough)]
        MinBitrateExact = 176,
        [MetadataIdMapping("NMDS.MetaData.MaxBitRate", ExtractionLevel.Thorough)]
        MaxBitrateExact = 177,
        /// <summary>
        /// With DurationExact (50) and StreamVideoFps (191), this makes six keys at Thorough level.
        /// Every other mapped key is Fast.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.FrameRate", ExtractionLevel.Thorough)]
        FrameRateExact = 178,
        // ##Team REVIVE STRAND owns this entry. Please be careful when modifying it.
        [MetadataIdMapping("NMDS.MetaData.Exif.FNumber", ExtractionLevel.Fast)]
        ExifFNumber = 179,

        // ##Team KETCHUP owns this entry. Please be careful when modifying it.
        [MetadataIdMapping("NMDS.MetaData.MediaType", ExtractionLevel.Fast)]
        MediaType = 180,

        /// <summary>
        /// Keys used by the metadata provider and the transcoder. NotSpecified marks a key that is
        /// known by its property name only.
        /// </summary>
        NotSpecified = -1,
        /// <summary>
        /// ObjectFileSize takes 181, the code after MediaType (180), even though NotSpecified is
        /// declared between them, because every member has an explicit value. A member added right
        /// after NotSpecified without a value would get -1 + 1 = 0, the same code as None.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.ObjectFileSize", ExtractionLevel.Fast)]
        ObjectFileSize = 181,
        /// <summary>
        /// GPSLatitude (182) and the next three GPS keys map to plain NMDS.MetaData ids. These are
        /// distinct from the Exif.GPS ids at 155 to 158, so both sets can be present together.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.GPSLatitude", ExtractionLevel.Fast)]
        GPSLatitude = 182,
        [MetadataIdMapping("NMDS.MetaData.GPSLatitudeRef", ExtractionLevel.Fast)]
        GPSLatitudeRef = 183,
        [MetadataIdMapping("NMDS.MetaData.GPSLongitude", ExtractionLevel.Fast)]
        GPSLongitude = 184,
        [MetadataIdMapping("NMDS.MetaData.GPSLongitudeRef", ExtractionLevel.Fast)]
        GPSLongitudeRef = 185,
        /// <summary>
        /// Keys 186 to 192 map per-stream ids whose names start with Stream, all at Fast level
        /// except StreamVideoFps.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.StreamCodec", ExtractionLevel.Fast)]
        StreamCodec = 186,
        [MetadataIdMapping("NMDS.MetaData.StreamBitRate", ExtractionLevel.Fast)]
        StreamBitRate = 187,
        [MetadataIdMapping("NMDS.MetaData.StreamFrameRate", ExtractionLevel.Fast)]
        StreamFrameRate = 188,
        [MetadataIdMapping("NMDS.MetaData.StreamResolution", ExtractionLevel.Fast)]
        StreamResolution = 189,
        [MetadataIdMapping("NMDS.MetaData.StreamVideoAspectRatio", ExtractionLevel.Fast)]
        StreamVideoAspectRatio = 190,
        /// <summary>
        /// StreamVideoFps (191) is the only Thorough key with no Fast twin, since no other key maps
        /// NMDS.MetaData.StreamVideoFps.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.StreamVideoFps", ExtractionLevel.Thorough)]
        StreamVideoFps = 191,
        [MetadataIdMapping("NMDS.MetaData.StreamVideoScanType", ExtractionLevel.Fast)]
        StreamVideoScanType = 192,
        /// <summary>
        /// The four NMTAcdLCP2 keys (193 to 196) map to ids with NMTAcdLCP2 as an extra segment
        /// after NMDS.MetaData. The member names join that segment to the last part of the id. Code
        /// 196 is the highest in the enum, so the next key added would take 197.
        /// </summary>
        [MetadataIdMapping("NMDS.MetaData.NMTAcdLCP2.AudioFormat", ExtractionLevel.Fast)]
        NMTAcdLCP2AudioFormat = 193,
        [MetadataIdMapping("NMDS.MetaData.NMTAcdLCP2.BitRate", ExtractionLevel.Fast)]
        NMTAcdLCP2BitRate = 194,
        [MetadataIdMapping("NMDS.MetaData.NMTAcdLCP2.ChannelNumber", ExtractionLevel.Fast)]
        NMTAcdLCP2ChannelNumber = 195,
        [MetadataIdMapping("NMDS.MetaData.NMTAcdLCP2.SampleRate", ExtractionLevel.Fast)]
        NMTAcdLCP2SampleRate = 196,
    }
}
