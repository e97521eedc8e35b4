using System.Timers;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// A timer that first waits its start interval, then can switch to a shorter progress interval.
    /// </summary>
    public class ProgressTimer : Timer
    {
        public ProgressTimer(double interval, ElapsedEventHandler handler)
            : base(interval)
        {
            Elapsed += handler;
        }

        /// <summary>
        /// True once SwithToProgressMode was called.
        /// </summary>
        public bool ProgressMode { get; private set; }

        public void SwithToProgressMode(double interval)
        {
            ProgressMode = true;
            Interval = interval;
        }
    }
}
