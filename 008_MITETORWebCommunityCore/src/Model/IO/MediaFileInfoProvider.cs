/*
 * Holds one file at a time: PointToFile checks that the file exists and keeps its FileInfo, and
 * both the MIME type and Length go through the File property, which throws
 * InvalidOperationException before any file is pointed at or after Reset. The MIME type comes only
 * from the name's extension, looked up in a fixed table, so the file's contents are never read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MITETOR.WebCommunity.Core.Interfaces;

namespace MITETOR.WebCommunity.Core.Model.IO
{
    /// <summary>
    /// Reads the MIME type (from the file name's extension) and the length of one file at a time.
    /// </summary>
    public class MediaFileInfoProvider : IMediaFileInfoProvider
    {
        /// <summary>
        /// Keys carry the leading dot because FileInfo.Extension returns it, and OrdinalIgnoreCase
        /// lets ".MP4" match ".mp4".
        /// </summary>
        private static readonly IDictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".3gp", "video/3gpp" }, { ".asf", "video/x-ms-asf" }, { ".avi", "video/avi" }, { ".flv", "video/x-flv" },
            { ".m4v", "video/mp4" }, { ".mkv", "video/x-matroska" }, { ".mov", "video/quicktime" }, { ".mp4", "video/mp4" },
            { ".mpeg", "video/mpeg" }, { ".mpg", "video/mpeg" }, { ".wmv", "video/x-ms-wmv" },
            { ".aac", "audio/aac" }, { ".m4a", "audio/mp4" }, { ".mp3", "audio/mpeg" }, { ".ogg", "audio/ogg" },
            { ".wav", "audio/wav" }, { ".wma", "audio/x-ms-wma" },
            { ".bmp", "image/bmp" }, { ".gif", "image/gif" }, { ".jpeg", "image/jpeg" }, { ".jpg", "image/jpeg" },
            { ".png", "image/png" }, { ".tif", "image/tiff" }, { ".tiff", "image/tiff" }
        };

        private FileInfo _file;

        /// <summary>
        /// Throws FileNotFoundException when there is no such file.
        /// </summary>
        public void PointToFile(string filename)
        {
            var file = new FileInfo(filename);
            // The check comes before the assignment, so when the new file is missing the
            // previously pointed-at file stays current.
            if (!file.Exists) throw new FileNotFoundException("The media file does not exist.", filename);
            _file = file;
        }

        /// <summary>
        /// An extension that is not a known media type gives application/octet-stream.
        /// </summary>
        public string GetMimeTypeFromCoreComponents()
        {
            string mimeType;
            // A name without an extension gives an empty string, which matches no key and so falls
            // through to the default below.
            if (MimeTypes.TryGetValue(File.Extension, out mimeType)) return mimeType;
            return "application/octet-stream";
        }

        public long Length
        {
            get { return File.Length; }
        }

        public void Reset()
        {
            _file = null;
        }

        private FileInfo File
        {
            get
            {
                if (_file == null) throw new InvalidOperationException("No file has been pointed at.");
                return _file;
            }
        }
    }
}
