using System;
using System.IO;
using System.Linq;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Path helpers for target folders and files.
    /// </summary>
    public static class DefaultPaths
    {
        /// <summary>
        /// The path with one trailing separator ("C:\Videos" gives "C:\Videos\"); null and empty
        /// stay as they are.
        /// </summary>
        public static string AddTrailingSlash(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) || path.EndsWith(Path.AltDirectorySeparatorChar.ToString())
                ? path
                : path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The path without trailing separators, except for a drive root ("C:\" stays).
        /// </summary>
        public static string RemoveTrailingSlash(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            string trimmed = path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return trimmed.Length == 2 && trimmed[1] == ':' ? trimmed + Path.DirectorySeparatorChar : trimmed;
        }

        /// <summary>
        /// A quick check of a target folder: not empty, no invalid characters, rooted.
        /// </summary>
        public static bool PreCheckPathValid(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }
            try
            {
                return Path.IsPathRooted(path);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// The path with the characters a file name may not have replaced by '_' in its file name
        /// part; maxLength above 0 shortens the file name to that many characters.
        /// </summary>
        public static string MakePathValid(string path, int maxLength)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            string folder = Path.GetDirectoryName(path) ?? string.Empty;
            string name = Path.GetFileName(path);
            char[] invalid = Path.GetInvalidFileNameChars();
            name = new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            if (maxLength > 0 && name.Length > maxLength)
            {
                name = name.Substring(0, maxLength);
            }
            return Path.Combine(folder, name);
        }

        /// <summary>
        /// A file path that does not exist yet: the path itself, else "name (2).ext", "name (3).ext"
        /// and so on, up to maxTries; false when every try exists.
        /// </summary>
        public static bool GetUniqueFilePath(string path, out string uniquePath, int maxTries)
        {
            uniquePath = path;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            if (!File.Exists(path))
            {
                return true;
            }
            string folder = Path.GetDirectoryName(path) ?? string.Empty;
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            for (int i = 2; i <= maxTries; i++)
            {
                string candidate = Path.Combine(folder, string.Format("{0} ({1}){2}", name, i, extension));
                if (!File.Exists(candidate))
                {
                    uniquePath = candidate;
                    return true;
                }
            }
            return false;
        }
    }
}
