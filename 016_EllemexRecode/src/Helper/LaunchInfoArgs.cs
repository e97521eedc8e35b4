using System;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// A file list handed over by another program or a second start.
    /// </summary>
    public class LaunchInfoArgs : EventArgs
    {
        public LaunchInfoArgs(string filePath, SourceType sourceType)
        {
            FilePath = filePath;
            SourceType = sourceType;
        }

        public string FilePath { get; private set; }
        public SourceType SourceType { get; private set; }
    }
}
