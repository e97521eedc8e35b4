using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Ellemex.Framework.SmmContracts.Com;

namespace Ellemex.Framework.SmmContracts
{
    /// <summary>
    /// This class provides a thumbnail provder that gets and returns thumbnails as .NET streams.
    /// </summary>
    [ComVisible(false)]
    public interface IGlobalStreamThumbnailProvider : IThumbnailProviderBase
    {
        /// <summary>
        /// Returns the thumbnail as a stream. The caller owns the stream and should dispose it.
        /// </summary>
        [SmmNoComMethod]
        Stream GetThumbnailStream(IThumbnailQuery query);

        /// <summary>
        /// Caches a thumbnail for the given id and size, keyed by the source's modification time.
        /// </summary>
        [SmmNoComMethod]
        void PutThumbnail(
            IMediaObjectId sourceId,
            ThumbnailSize size,
            DateTime fileModificationTime,
            Stream thumbnail);

        /// <summary>
        /// Ensures that the thumbnails are in the cache. 
        /// </summary>
        /// <param name="query">describes the request.</param>
        /// <returns>true when the thumbnails are in the cache, false otherwise.</returns>
        bool CreateThumbnails(IThumbnailQuery query);

        /// <summary>
        /// Removes every cached thumbnail for the source.
        /// </summary>
        void Delete(IMediaObjectId sourceId);
        
        /// <summary>
        /// Rename and Move re-key cached thumbnails from the old path to the new path.
        /// </summary>
        void Rename(IMediaPath oldPath, IMediaPath newPath);

        void Move(IMediaPath oldPath, IMediaPath newPath);

        /// <summary>
        /// This function checks if there is a new license for Media Source Service.
        /// </summary>
        /// <returns>returns true if there is a new license and all Media Streaming Services need to be restarted.</returns>
        bool LicenseHasChanged();

        /// <summary>
        /// Pair this index with GetChangesBetween to find the sources whose thumbnails changed.
        /// </summary>
        long LastChangeIndex { get; }

        /// <summary>
        /// Untyped form for COM callers. The generic overload below is for .NET callers.
        /// </summary>
        IEnumerable GetChangesBetweenIndexes(long firstIndex, long lastIndex);

        IEnumerable<IMediaObjectId> GetChangesBetween(long firstIndex, long lastIndex);

        /// <summary>
        /// Returns one stream per source id in the same order, using the size and mode settings of
        /// the shared query.
        /// </summary>
        [SmmNoComMethod]
        IEnumerable<Stream> GetThumbnailStreams(IEnumerable<MediaObjectId> sourceIds, ThumbnailQuery query);
    }
}
