/*
 * Enumerates extended metadata property keys, most of which MetadataIdMappingAttribute ties to a
 * legacy string ID and an extraction level. None is zero, the members from OriginalFilePath to
 * PersonEmailDigest take consecutive values from 4096, and NotSpecified uses -1 for keys outside
 * this set.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ellemex.Framework.SmmContracts
{
    public enum ExtendedPropertyKey
    {
        // ReSharper disable InconsistentNaming
        None,

        /// <summary>
        /// Members after this one are numbered implicitly, so FolderTags is 4097, MP4CreationTime
        /// 4098 and so on; inserting or reordering a member changes the number of every member that
        /// follows it.
        /// </summary>
        OriginalFilePath = 4096,

        /// <summary>
        /// FolderTags carries no mapping attribute, so it has no legacy ID or extraction level.
        /// </summary>
        FolderTags,

        /// <summary>
        /// Every mapped key in this enum uses ExtractionLevel.Fast, which is also the attribute's
        /// default.
        /// </summary>
        [MetadataIdMapping(@"NMDS.MetaData.MP4CreationTime", ExtractionLevel.Fast)]
        MP4CreationTime,

        [MetadataIdMapping(@"NMDS.MetaData.MP4ModificationTime", ExtractionLevel.Fast)]
        MP4ModificationTime,

        [MetadataIdMapping(@"NMDS.MetaData.Rotation", ExtractionLevel.Fast)]
        Rotation,

        [MetadataIdMapping(@"NMDS.MetaData.BitDepth", ExtractionLevel.Fast)]
        BitDepth,

        [MetadataIdMapping(@"NMDS.MetaData.GPano.CroppedAreaImageHeightPixels", ExtractionLevel.Fast)]
        CroppedAreaImageHeightPixels,

        [MetadataIdMapping(@"NMDS.MetaData.GPano.CroppedAreaImageWidthPixels", ExtractionLevel.Fast)]
        CroppedAreaImageWidthPixels,

        [MetadataIdMapping(@"NMDS.MetaData.GPano.CroppedAreaLeftPixels", ExtractionLevel.Fast)]
        CroppedAreaLeftPixels,

        [MetadataIdMapping(@"NMDS.MetaData.GPano.CroppedAreaTopPixels", ExtractionLevel.Fast)]
        CroppedAreaTopPixels,

        /// <summary>
        /// The suppression only silences the analyzer's spelling rule for the Pano part of the
        /// name.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Pano")]
        [MetadataIdMapping(@"NMDS.MetaData.GPano.FullPanoHeightPixels", ExtractionLevel.Fast)]
        FullPanoHeightPixels,

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Pano")]
        [MetadataIdMapping(@"NMDS.MetaData.GPano.FullPanoWidthPixels", ExtractionLevel.Fast)]
        FullPanoWidthPixels,

        [MetadataIdMapping(@"NMDS.MetaData.GPano.ProjectionType", ExtractionLevel.Fast)]
        ProjectionType,

        [MetadataIdMapping(@"NMDS.MetaData.Person.Count", ExtractionLevel.Fast)]
        PersonCount,

        [MetadataIdMapping(@"NMDS.MetaData.Person.PersonDisplayName", ExtractionLevel.Fast)]
        PersonDisplayName,

        [MetadataIdMapping(@"NMDS.MetaData.Person.Rectangle", ExtractionLevel.Fast)]
        PersonRectangle,

        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "CID")]
        [MetadataIdMapping(@"NMDS.MetaData.Person.PersonLiveCID", ExtractionLevel.Fast)]
        PersonLiveCID,
        
        [MetadataIdMapping(@"NMDS.MetaData.Person.AlternateProperty", ExtractionLevel.Fast)]
        PersonAlternateProperty,

        [MetadataIdMapping(@"NMDS.MetaData.Person.PersonTagType", ExtractionLevel.Fast)]
        PersonTagType,

        [MetadataIdMapping(@"NMDS.MetaData.Person.PersonEmailDigest", ExtractionLevel.Fast)]
        PersonEmailDigest,

        /// <summary>
        /// Marks a key that is neither predefined nor one of the keys above.
        /// </summary>
        NotSpecified = -1,
        // ReSharper restore InconsistentNaming
    }
}
