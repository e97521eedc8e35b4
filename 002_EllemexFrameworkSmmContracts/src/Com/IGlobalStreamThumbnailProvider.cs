using System;
using System.Collections;
using System.Runtime.InteropServices;
using Ellemex.Framework.SmmContracts.FaceRecognitionStorage;
using Ellemex.Framework.SmmContracts.PlaybackView;
#pragma warning disable 1591


namespace Ellemex.Framework.SmmContracts.Com
{
    /// <summary>
    /// Declares the COM-visible thumbnail contract. Thumbnails are created, stored and fetched as a
    /// COM stream pointer, and are kept in step with deletes, renames and moves of their source.
    /// LastChangeIndex and GetChangesBetweenIndexes report changes.
    /// </summary>
    [ComVisible(true)]
    [Guid("901B83E8-8E56-41F7-B7C8-066742078BD9")]
    [SmmEquivalentComInterface]
    public interface IGlobalStreamThumbnailProvider
    {
        [SmmNoDotNetMethod]
        IntPtr GetComThumbnailStream(IThumbnailQuery query);

        /// <summary>
        /// The thumbnail is marshalled as a raw IUnknown pointer, so any COM object can be passed
        /// in.
        /// </summary>
        void PutThumbnail(IMediaObjectId sourceId, ThumbnailSize size, DateTime fileModificationTime,
            [MarshalAs(UnmanagedType.IUnknown)] Object thumbnail);

        bool CreateThumbnails(IThumbnailQuery query);

        void Delete(IMediaObjectId sourceId);

        void Rename(IMediaPath oldPath, IMediaPath newPath);

        void Move(IMediaPath oldPath, IMediaPath newPath);

        bool LicenseHasChanged();


        long LastChangeIndex { get; }

        IEnumerable GetChangesBetweenIndexes(long firstIndex, long lastIndex);
    }
}
