using System;
using System.Drawing;
using System.IO;
using Microsoft.Win32;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Small system helpers: the shell icon of a drive, the path of the Kwik media browser.
    /// </summary>
    public static class Utils
    {
        public const string KwikMediaRegistryKey = @"SOFTWARE\Ellemex\Kwik Media";

        /// <summary>
        /// The icon Windows shows for the file or drive.
        /// </summary>
        public static Icon GetIcon(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    return Icon.ExtractAssociatedIcon(path);
                }
            }
            catch (ArgumentException)
            {
            }
            return SystemIcons.Application;
        }

        /// <summary>
        /// The full path of the installed Kwik media browser; empty when it is not installed.
        /// </summary>
        public static string GetEllemexKwikMediaFullPath()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(KwikMediaRegistryKey))
                {
                    string path = key != null ? key.GetValue("Path") as string : null;
                    return !string.IsNullOrEmpty(path) && File.Exists(path) ? path : string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
