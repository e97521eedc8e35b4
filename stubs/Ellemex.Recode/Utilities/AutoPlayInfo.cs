// Stand-in for the engine's autoplay player entry: a player Windows offers for a medium, with its description and program path.
using System;
using System.IO;

namespace Ellemex.Recode.Utilities
{
    public class AutoPlayInfo
    {
        public AutoPlayInfo(string description, string appFullPath)
        {
            Description = description;
            AppFullPath = appFullPath;
        }

        public string Description { get; private set; }
        public string AppFullPath { get; private set; }

        /// <summary>True for the Ellemex player (its program file name starts with "Ellemex").</summary>
        public bool IsEllemexPlayer()
        {
            return !string.IsNullOrEmpty(AppFullPath)
                && Path.GetFileName(AppFullPath).StartsWith("Ellemex", StringComparison.OrdinalIgnoreCase);
        }
    }
}
