using System;
using System.IO;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// Default locations of the SMM data.
    /// </summary>
    public static class DefaultSettings
    {
        /// <summary>
        /// The folder of the data the SMM components of the programs share (the databases).
        /// </summary>
        public static string BaseDirectoryForSharedData
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ellemex", "SMM");
            }
        }
    }
}
