/*
 * Decides by extension alone, without opening the file, whether a name is an image; the lookup
 * ignores case, so "PHOTO.JPG" matches ".jpg".
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ellemex.Framework.GlobalMetadataProvider
{
    /// <summary>
    /// Tells the kind of a media file by its extension.
    /// </summary>
    internal static class FileExtensions
    {
        private static readonly HashSet<string> imageExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                ".jpg", ".jpeg", ".jpe", ".png", ".bmp", ".gif", ".tif", ".tiff", ".heic", ".heif", ".webp",
                ".dng", ".cr2", ".nef", ".arw", ".orf", ".rw2"
            };

        public static bool IsImage(string fileName)
        {
            // Null or empty names are not images. Path.GetExtension keeps the dot, which matches
            // the set's entries.
            return !String.IsNullOrEmpty(fileName) && imageExtensions.Contains(Path.GetExtension(fileName));
        }
    }
}
