using System;
using System.Diagnostics;

namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// Applies the processor affinity of the options to the program's process.
    /// </summary>
    public static class RecodeOptionsPerformance
    {
        /// <summary>
        /// One bit for each processor of the machine (at most 32).
        /// </summary>
        public static long MaxAffinityMask
        {
            get
            {
                int count = Math.Min(Environment.ProcessorCount, 32);
                return (1L << count) - 1;
            }
        }

        /// <summary>
        /// Whether the affinity could be set (the options page allows changes then).
        /// </summary>
        public static bool CanChangeSettings { get; set; }

        /// <summary>
        /// Sets the process affinity to the options' mask (all processors when it names none that
        /// exist); false when the system refuses.
        /// </summary>
        public static bool ApplyCPUPerformanceValues()
        {
            long mask = Locator.Options.PerformanceOptions.ProcessorAffinityMask & MaxAffinityMask;
            if (mask == 0)
            {
                mask = MaxAffinityMask;
            }
            try
            {
                Process.GetCurrentProcess().ProcessorAffinity = (IntPtr)(long)mask;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
