// Stand-in for the engine's hardware encoder detection: no hardware acceleration is present, so the default mode is None and no mode is supported.
using System.Collections.Generic;
using Ellemex.Recode.CommonContracts.Encoding;

namespace Ellemex.Recode.JobManager
{
    public static class EncoderGlobalSettings
    {
        private static readonly List<HardwareAccelerationMode> _supported = new List<HardwareAccelerationMode>();

        public static HardwareAccelerationMode DefaultHwaMode
        {
            get { return HardwareAccelerationMode.None; }
        }

        public static IList<HardwareAccelerationMode> SupportedHWA
        {
            get { return _supported; }
        }

        public static bool MultipleHWAModes
        {
            get { return _supported.Count > 1; }
        }
    }
}
