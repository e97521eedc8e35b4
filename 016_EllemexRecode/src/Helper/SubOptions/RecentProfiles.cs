using System;
using System.Collections.Generic;
using System.Linq;

namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// The profiles used last, per device, newest first.
    /// </summary>
    public class RecentProfiles
    {
        public const int MaxPerDevice = 5;

        public List<RecentProfile> Items = new List<RecentProfile>();

        public IEnumerable<string> GetProfiles(string deviceName)
        {
            return Items.Where(i => i.Device == deviceName).Select(i => i.Profile).ToList();
        }

        /// <summary>
        /// Puts the profile first for the device; the oldest beyond MaxPerDevice are dropped.
        /// </summary>
        public void AddRecent(string deviceName, string profileName)
        {
            Items.RemoveAll(i => i.Device == deviceName && i.Profile == profileName);
            Items.Insert(0, new RecentProfile { Device = deviceName, Profile = profileName });
            List<RecentProfile> ofDevice = Items.Where(i => i.Device == deviceName).ToList();
            foreach (RecentProfile old in ofDevice.Skip(MaxPerDevice))
            {
                Items.Remove(old);
            }
        }
    }
}
