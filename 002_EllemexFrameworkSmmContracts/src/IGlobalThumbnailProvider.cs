using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Ellemex.Framework.SmmContracts
{
    /// <summary>
    /// This type describes a thumbnail provider. The interface allows derived types to be COM objects.
    /// For an non-COM .NET version of a thumbnail provider, you can use IGlobalStreamThumbnailProvider.
    /// </summary>
    public interface IGlobalThumbnailProvider : IThumbnailProviderBase
    {
        /// <summary>
        /// Returns the path of a single thumbnail. The default is Immediate extraction, out of
        /// process.
        /// </summary>
        IMediaPath GetThumbnail(MediaObjectId sourceId, ThumbnailSize size, DateTime fileModificationTime, GmdsUpdate updateMode = GmdsUpdate.Immediate,
                                ThumbnailExtraction extractionMode = ThumbnailExtraction.OutOfProcess);

        IEnumerable<IMediaPath> GetThumbnails(
            MediaObjectId sourceId,
            IEnumerable<ThumbnailSize> sizes,
            DateTime fileModificationTime,
            GmdsUpdate updateMode,
            ThumbnailExtraction extractionMode);

        /// <summary>
        /// Like GetThumbnails, but also reports, through course, the GtnpCourse flags showing how
        /// the request was served.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "5#")]
        IEnumerable<IMediaPath> GetThumbnailsWithCourseInfo(
            MediaObjectId sourceId,
            IEnumerable<ThumbnailSize> sizes,
            DateTime fileModificationTime,
            GmdsUpdate updateMode,
            ThumbnailExtraction extractionMode,
            ref GtnpCourse course);

        /// <summary>
        /// Returns only the paths of the thumbnails and takes no update mode.
        /// </summary>
        IEnumerable<IMediaPath> GetThumbnailPaths(MediaObjectId sourceId, IEnumerable<ThumbnailSize> sizes);

        /// <summary>
        /// Checks if the thumbnails are part of Media Library's cache, and if not, check if they have been loaded from the outside,
        /// e.g. the file has been copied from a phone and the thumbnails copied with them.
        /// </summary>
        /// <param name="sourceId">The source id of the file we want to ensure has updated thumbnails (if they have been updated ext.).</param>
        /// <param name="fileModificationTimeUtc">Time of last modification of the source in UTC.</param>
        /// <returns>true if the thumbnails are part of the general database, true if a thumbnail file has been copied
        /// from the outside or is already part of the database and is updated. Returns false if no thumbnails exist for the file.</returns>
        bool ThumbnailsUpdatedFromOutside(MediaObjectId sourceId, DateTime fileModificationTimeUtc);

        /// <summary>
        /// Removes the cached thumbnails for the source.
        /// </summary>
        void Delete(IMediaObjectId sourceId);
    }
}
