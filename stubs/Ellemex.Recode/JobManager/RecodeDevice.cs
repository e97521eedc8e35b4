// Stand-in for the engine's device: a target device (player, phone, disc) with its profiles.
using System.Collections.Generic;

namespace Ellemex.Recode.JobManager
{
    public class RecodeDevice
    {
        public RecodeDevice()
        {
            BaseProfiles = new List<RecodeBaseProfile>();
        }

        public string Name { get; set; }
        public string LocalizedName { get; set; }
        public string GUID { get; set; }
        public string DefaultProfileGUID { get; set; }
        public string PreselectedProfileGUID { get; set; }
        public string UserSelectedProfileGUID { get; set; }
        public bool IsUserDefined { get; set; }
        public bool IsSelected { get; set; }
        public List<RecodeBaseProfile> BaseProfiles { get; private set; }
    }
}
