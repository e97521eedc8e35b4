using System;

namespace Ellemex.Framework.GlobalMetadataProvider
{
    /// <summary>
    /// Compares metadata values.
    /// </summary>
    internal static class MetadataComparer
    {
        /// <summary>
        /// True when both times name the same moment. Local times are compared in UTC, times of
        /// unspecified kind are taken as UTC. Unless compareExactly is set, the times are compared
        /// to the whole second, as file systems and stored values keep them.
        /// </summary>
        public static bool AreEqual(DateTime first, DateTime second, bool compareExactly)
        {
            long firstTicks = ToUtcTicks(first);
            long secondTicks = ToUtcTicks(second);
            if (!compareExactly)
            {
                firstTicks -= firstTicks % TimeSpan.TicksPerSecond;
                secondTicks -= secondTicks % TimeSpan.TicksPerSecond;
            }

            return firstTicks == secondTicks;
        }

        private static long ToUtcTicks(DateTime time)
        {
            if (time == DateTime.MinValue || time == DateTime.MaxValue)
            {
                return time.Ticks;
            }

            return time.Kind == DateTimeKind.Local ? time.ToUniversalTime().Ticks : time.Ticks;
        }
    }
}
