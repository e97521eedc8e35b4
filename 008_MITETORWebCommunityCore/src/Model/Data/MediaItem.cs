/*
 * Carries one upload item's metadata and outcome, starting at NotStarted. Dispose releases only
 * the thumbnail stream and keeps any thumbnail already decoded.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using MITETOR.WebCommunity.Core.Interfaces;

namespace MITETOR.WebCommunity.Core.Model.Data
{
    /// <summary>
    /// A file to upload. The thumbnail is decoded from ThumbnailStream by ThumbnailFactoryMethod on
    /// first read.
    /// </summary>
    public class MediaItem : IMediaItem, IDisposable
    {
        /// <summary>
        /// Cached decoded thumbnail. Only the Thumbnail getter sets it, and Dispose does not clear
        /// it.
        /// </summary>
        private BitmapFrame _thumbnail;

        public MediaItem(string id, string title, string description)
        {
            Id = id;
            Title = title;
            Description = description;
            Result = ResultType.NotStarted;
        }

        public string Id { get; private set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string URI { get; set; }
        public string MimeType { get; set; }
        public long Size { get; set; }
        public long Duration { get; set; }
        public bool NeedsTranscoding { get; set; }
        public ResultType Result { get; set; }
        public string ErrorDescription { get; set; }

        public Stream ThumbnailStream { get; set; }
        public Func<Stream, BitmapFrame> ThumbnailFactoryMethod { get; set; }

        public BitmapFrame Thumbnail
        {
            get
            {
                // If the factory returns null, the cache stays empty and the next read calls the
                // factory again. The factory gets ThumbnailStream even when that is null, for
                // example after Dispose.
                if (_thumbnail == null && ThumbnailFactoryMethod != null)
                {
                    _thumbnail = ThumbnailFactoryMethod(ThumbnailStream);
                }
                return _thumbnail;
            }
        }

        public void Dispose()
        {
            // Nulling the stream makes a second Dispose do nothing.
            if (ThumbnailStream != null)
            {
                ThumbnailStream.Dispose();
                ThumbnailStream = null;
            }
        }
    }
}
