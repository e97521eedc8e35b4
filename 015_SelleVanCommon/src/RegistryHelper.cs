/*
 * Reads and writes a few per-user and machine-wide registry values through two private helpers.
 * The helpers trace failures and report them as false instead of throwing. ReadFromRegistry
 * succeeds only when the value exists and has exactly the requested .NET type, so a DWORD must be
 * read as int and a string value as string. Every setter writes to the current user's hive,
 * creating keys as needed.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using SelleVan.Common;

namespace SelleVan.Common
{
    public static class RegistryHelper
    {
        private const string folderScanPath = @"Software\Ellemex\Shared";
        private const string folderScanKey = @"FolderScanDone";
        public static bool IsFolderScanDone
        {
            get
            {
                int tmp;
                // True only when the DWORD exists and is nonzero; a missing key reads as false.
                return ReadFromRegistry(Registry.CurrentUser, folderScanPath, folderScanKey, out tmp) && tmp != 0;
            }

            set
            {
                // Setting false is ignored, so once written the flag cannot be cleared through
                // this property.
                if (!value)
                    return;

                WriteToRegistry(Registry.CurrentUser, folderScanPath, folderScanKey, 1, RegistryValueKind.DWord);
            }
        }

        private const string usageStatisticsPath = @"Software\Ellemex\Ellemex 10\Shared";
        private const string UsageStatisticskey = @"SendUsageStatistics";
        public static bool IsEnableUsageStatistics
        {
            get
            {
                int tmp;
                // Read from the machine-wide hive, so no per-user value is consulted. Only a
                // positive DWORD enables statistics.
                return ReadFromRegistry(Registry.LocalMachine, usageStatisticsPath, UsageStatisticskey, out tmp) && tmp > 0;
            }
        }

        private const string editingPath = @"Software\Ellemex\Ellemex 10\Editing";
        private const string imageBRSizeKey = @"ImageBRSize";
        private const string hwaEnabledKey = @"HWADecodeEnabled";
        private const string hwaIndexKey = @"HWADecodeIndex";

        /// <summary>
        /// The picture background-rendering size the editor's duration settings keep (a DWORD); -1 when none was stored yet.
        /// </summary>
        public static int GetImageBRSize()
        {
            int size;
            // A stored -1 reads the same as a missing value.
            return ReadFromRegistry(Registry.CurrentUser, editingPath, imageBRSizeKey, out size) ? size : -1;
        }

        public static bool SetImageBRSize(int size)
        {
            return WriteToRegistry(Registry.CurrentUser, editingPath, imageBRSizeKey, size, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Stores the hardware decoding choice of the editor's settings dialog for the native core to read.
        /// </summary>
        public static bool SetHWAOption(bool isEnabled, int hardwareIndex)
        {
            // The second write runs only if the first succeeded. If only the second fails, the
            // enable flag stays written and the method returns false.
            return WriteToRegistry(Registry.CurrentUser, editingPath, hwaEnabledKey, isEnabled ? 1 : 0, RegistryValueKind.DWord)
                && WriteToRegistry(Registry.CurrentUser, editingPath, hwaIndexKey, hardwareIndex, RegistryValueKind.DWord);
        }

        private const string aisrNeverOptimizeKey = @"AISRNeverOptimizeAgain";
        private const string hevc8KNotifyKey = @"NeverShowHEVC8KSoftwareNotify";
        private const string windowsSettingsPath = @"Software\Microsoft\Windows NT\CurrentVersion\Windows";
        private const string menuDropAlignmentKey = @"MenuDropAlignment";

        /// <summary>
        /// Stores the "don't optimize again" answer of the AI super-resolution message (the check box's text, "True"/"False").
        /// </summary>
        public static bool SetAISRNeverOptimizeAgain(string value)
        {
            // Null is stored as an empty string, because SetValue does not accept null.
            return WriteToRegistry(Registry.CurrentUser, editingPath, aisrNeverOptimizeKey, value ?? string.Empty, RegistryValueKind.String);
        }

        /// <summary>
        /// Stores the "don't show again" answer of the HEVC/8K software decoding message ("True"/"False").
        /// </summary>
        public static bool SetNeverShowHEVC8KSoftwareNotify(string value)
        {
            return WriteToRegistry(Registry.CurrentUser, editingPath, hevc8KNotifyKey, value ?? string.Empty, RegistryValueKind.String);
        }

        /// <summary>
        /// The user's Windows handedness setting: menus open to the left of their item ("MenuDropAlignment" = "1").
        /// </summary>
        public static bool IsLeftHanded()
        {
            string value;
            // Read as a string; if the value is stored with any other type, the type test fails
            // and this returns false.
            return ReadFromRegistry(Registry.CurrentUser, windowsSettingsPath, menuDropAlignmentKey, out value) && value == "1";
        }

        private static bool ReadFromRegistry<T>(RegistryKey root, string path, string attr, out T value)
        {
            value = default(T);
            try
            {
                using (RegistryKey key = root.OpenSubKey(path))
                {
                    if (key != null)
                    {
                        object o = key.GetValue(attr);
                        // Exact type test: a DWORD comes back as int and a QWORD as long, so
                        // reading a QWORD as int fails.
                        if (o is T)
                        {
                            value = (T)o;
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Security or I/O errors while opening the key land here and are traced, not
                // thrown.
                NVTrace.TraceOutput("Cannot get value \"{1}\" for registry key \"{0}\". Details: {2}", path, attr, e);
                return false;
            }

            return false;
        }

        private static bool WriteToRegistry(RegistryKey root, string path, string attr, object value, RegistryValueKind type)
        {
            try
            {
                // CreateSubKey opens the key for writing and creates any missing keys on the path.
                using (RegistryKey key = root.CreateSubKey(path))
                {
                    if (key != null)
                    {
                        key.SetValue(attr, value, type);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                NVTrace.TraceOutput("Cannot set value \"{1}\" for registry key \"{0}\". Details: {2}", path, attr, e);
                return false;
            }

            return false;
        }
    }
}
