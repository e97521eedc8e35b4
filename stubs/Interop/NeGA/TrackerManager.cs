// Stand-in for the analytics library's tracker: records nothing remotely; it keeps the session and the items of this run in memory only.
using System.Collections.Generic;

namespace NeGA
{
    public class TrackerManager
    {
        private readonly List<TrackItem> _items = new List<TrackItem>();
        private StartupInfo _session;

        public void StartAnalyticsTrack(StartupInfo info)
        {
            _session = info;
        }

        public void StopAnalyticsTrack()
        {
            _session = null;
            _items.Clear();
        }

        public void TrackItem(TrackItem item)
        {
            if (_session != null)
            {
                _items.Add(item);
            }
        }
    }
}
