using System;
using System.Collections.Generic;

namespace Ellemex.Recode.Helper.GoogleAnalytics
{
    /// <summary>
    /// A set of file paths (case-insensitive) the analytics counts by how they came in.
    /// </summary>
    public class GAnalyticsFileList
    {
        private readonly HashSet<string> _paths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public void AddFilePath(string path)
        {
            _paths.Add(path);
        }

        public bool ContainsFilePath(string path)
        {
            return _paths.Contains(path);
        }

        public void ClearAll()
        {
            _paths.Clear();
        }
    }
}
