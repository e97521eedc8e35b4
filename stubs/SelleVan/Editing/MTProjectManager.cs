// Stand-in for the motion-tracking project manager: places motion-tracking project files in the application's temporary folder.

using System.IO;

namespace SelleVan.Editing
{
    public class MTProjectManager
    {
        /// <summary>
        /// A path in the temporary folder with the file name of the old path (numbered when taken).
        /// </summary>
        public string GetNewPathFromTempFolder(string oldPath)
        {
            string folder = Path.Combine(Path.GetTempPath(), "SelleVan", "MotionTracking");
            Directory.CreateDirectory(folder);
            string name = Path.GetFileNameWithoutExtension(oldPath);
            string extension = Path.GetExtension(oldPath);
            string path = Path.Combine(folder, name + extension);
            for (int i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(folder, name + "_" + i + extension);
            }
            return path;
        }
    }
}
