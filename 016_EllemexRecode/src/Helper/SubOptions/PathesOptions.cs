using System;
using System.IO;

namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// The temporary and the output folder.
    /// </summary>
    public class PathesOptions
    {
        public string TempPath = Path.GetTempPath();
        public string OutputPath = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
    }
}
