using System;
using System.IO;

namespace SelleVan.Common
{
    /// <summary>
    /// The folders the editor keeps its data in, under the user's local application data folder.
    /// Each folder is created when first asked for; callers append "\name" to these paths.
    /// </summary>
    public static class AppData
    {
        private static readonly string _appDataFolder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ellemex"), "SelleVan");

        private static string Ensure(string folder)
        {
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
            }
            return folder;
        }

        /// <summary>
        /// Settings, user data and project lists live here.
        /// </summary>
        public static string AppDataFolder
        {
            get { return Ensure(_appDataFolder); }
        }

        /// <summary>
        /// Where background rendering puts its rendered pieces.
        /// </summary>
        public static string AppDataRenderedFolder
        {
            get { return Ensure(Path.Combine(_appDataFolder, "Rendered")); }
        }

        /// <summary>
        /// Effect presets and their thumbnails.
        /// </summary>
        public static string EffectsConfigFolder
        {
            get { return Ensure(Path.Combine(_appDataFolder, "Effects")); }
        }

        /// <summary>
        /// The user's own text styles.
        /// </summary>
        public static string AppCustomTextFolder
        {
            get { return Ensure(Path.Combine(_appDataFolder, "CustomTexts")); }
        }

        /// <summary>
        /// Debug editing is on while this folder exists; it is never created here.
        /// </summary>
        public static string EditingDebugFolder
        {
            get { return Path.Combine(_appDataFolder, "EditingDebug"); }
        }

        /// <summary>
        /// Deletes the session's temporary folder (SelleVan under the system temp folder) when the program exits.
        /// </summary>
        public static void CleanAll()
        {
            try
            {
                string temp = Path.Combine(Path.GetTempPath(), "SelleVan");
                if (Directory.Exists(temp))
                {
                    Directory.Delete(temp, true);
                }
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
            }
        }
    }
}
