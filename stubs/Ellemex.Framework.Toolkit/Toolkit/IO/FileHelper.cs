// Stand-in for the Toolkit's file helper: normalizes a path so that equal paths give one name.
using System.IO;

namespace Ellemex.Framework.Toolkit.IO
{
    public static class FileHelper
    {
        /// <summary>
        /// Returns the full path, without trailing separators, in lower case.
        /// </summary>
        public static string NormalizePath(string path)
        {
            string full = Path.GetFullPath(path);
            string root = Path.GetPathRoot(full);
            if (full.Length > root.Length)
            {
                full = full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            }
            return full.ToLowerInvariant();
        }
    }
}
