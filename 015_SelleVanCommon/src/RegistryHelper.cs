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
                // Any nonzero DWORD counts as done; a missing key or a value of another type reads
                // as false.
                return ReadFromRegistry(Registry.CurrentUser, folderScanPath, folderScanKey, out tmp) && tmp != 0;
            }

            set
            {
                // Only true is ever written; assigning false never clears the flag.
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
                // Read from the machine-wide hive, so one setting applies to all users; only a
                // positive DWORD enables it.
                return ReadFromRegistry(Registry.LocalMachine, usageStatisticsPath, UsageStatisticskey, out tmp) && tmp > 0;
            }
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
                        // A DWORD comes back as int, so this matches only when T fits the stored
                        // type. Strings or QWORDs fail the check and the method returns false.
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
                NVTrace.TraceOutput("Cannot get value \"{1}\" for registry key \"{0}\". Details: {2}", path, attr, e);
                return false;
            }

            return false;
        }

        private static bool WriteToRegistry(RegistryKey root, string path, string attr, object value, RegistryValueKind type)
        {
            try
            {
                // CreateSubKey creates any missing keys along the path.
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
