// Stand-in for the asset manager's FilePathManager: the folders and files the user brought media from, remembered for the session.

using System;
using System.Collections.Generic;

namespace SelleVan.AssetsManager
{
    public class FilePathManager
    {
        private static readonly FilePathManager _instance = new FilePathManager();
        private readonly HashSet<string> _paths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static FilePathManager Instance
        {
            get { return _instance; }
        }

        public void AddPaths(IEnumerable<string> paths)
        {
            foreach (string path in paths)
            {
                if (!string.IsNullOrEmpty(path))
                {
                    _paths.Add(path);
                }
            }
        }
    }
}
