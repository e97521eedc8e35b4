using System.Collections.Generic;
using System.Linq;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// Remembers which devices were selectable, so a device that was added since the last run can
    /// be told apart.
    /// </summary>
    public class DeviceProfileManager
    {
        public List<string> KnownDevices = new List<string>();

        /// <summary>
        /// The devices that were not known when the options were saved.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<string> NewDevices = new List<string>();

        public void InitializeDeviceArray(IEnumerable<RecodeDevice> devices)
        {
            NewDevices = devices.Select(d => d.Name).Where(n => !KnownDevices.Contains(n)).ToList();
        }

        public void RememberArraySettings(IEnumerable<RecodeDevice> devices)
        {
            KnownDevices = devices.Select(d => d.Name).ToList();
        }
    }
}
