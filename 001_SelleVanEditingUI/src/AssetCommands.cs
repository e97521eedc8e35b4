using System;
using System.Collections.Generic;
using System.IO;
using SelleVan.Common;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// This class defines some static asset commands shared in Editing UI.
    /// </summary>
    public static class AssetCommands
    {
        public static readonly CompositeCommand ImportCommand = new CompositeCommand();
        public static readonly CompositeCommand ImportAVCHDCommand = new CompositeCommand();

        /// <summary>
        /// The files directly in the folder that a file dialog with this filter shows by default:
        /// those whose extension is in the filter's first pattern list ("label|*.a;*.b|label|...").
        /// </summary>
        public static string[] GetFolderImportFiles(string folder, string filter)
        {
            List<string> extensions = new List<string>();
            foreach (string pattern in filter.Split('|')[1].Split(';'))
            {
                extensions.Add(Path.GetExtension(pattern));
            }

            List<string> files = new List<string>();
            foreach (string file in Directory.GetFiles(folder))
            {
                string extension = Path.GetExtension(file);
                if (extensions.Exists(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase)))
                {
                    files.Add(file);
                }
            }
            return files.ToArray();
        }
    }
}
