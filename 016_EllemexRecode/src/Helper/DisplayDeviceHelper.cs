/*
 * Decides, once, whether the machine has switchable graphics. In the static constructor it
 * collects the Description of every WMI Win32_VideoController, logs each one, and matches them
 * against patterns for a discrete mobile GPU and an integrated GPU. It runs the first time any
 * member is accessed, so that first access pays for the WMI query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;


namespace Ellemex.Recode.Helper
{
    static class DisplayDeviceHelper
    {
        public static bool HasSwitchableGraphics_AMD_Intel { get; private set; }

        private static List<string> _devices;

        static DisplayDeviceHelper()
        {
            _devices = new List<string>();

            Locator.Instance.SimpleLogger.WriteLine("DisplayDeviceHelper:", true);

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");

            foreach (ManagementObject obj in searcher.Get())
            {
                foreach (PropertyData pData in obj.Properties)
                {
                    if (pData.Name == "Description" && pData.Value != null)
                    {
                        string device = pData.Value.ToString();
                        _devices.Add(device);

                        Locator.Instance.SimpleLogger.WriteLine(string.Format("Device {0}: {1}", _devices.Count, device), true);
                    }
                }
            }

            // Matches the text followed by a 6 or 7, three more digits and "M", anywhere in a
            // description.
            bool hasAMD = _devices.Any(i => Regex.IsMatch(i, @"Radeon HD [67]{1}[0-9]{3}M"));
            // Any one of the four patterns is enough. The $ anchor in the second requires the
            // description to end right after "Graphics".
            bool hasIntelGraphics = _devices.Any(i => Regex.IsMatch(i, @"Intel\(R\) HD Graphics [34]{1}000"))
                                        || _devices.Any(i => Regex.IsMatch(i, @"Intel\(R\) HD Graphics$"))
                                        || _devices.Any(i => Regex.IsMatch(i, @"Intel\(R\) HD Graphics Family"))
                                        || _devices.Any(i => Regex.IsMatch(i, @"Intel\(R\) GMA HD"));

            // At least two descriptions are required, so a single adapter whose description
            // matched both patterns would not count.
            HasSwitchableGraphics_AMD_Intel = (_devices.Count >= 2 && hasAMD && hasIntelGraphics);

            Locator.Instance.SimpleLogger.WriteLine("HasSwitchableGraphics_AMD_Intel: " + HasSwitchableGraphics_AMD_Intel.ToString(), true);
        }
    }
}
