using Ellemex.Recode.CommonContracts.Encoding;
using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding.PTT
{
    /// <summary>
    /// Creates encoder properties whose transcoder values need a translation.
    /// </summary>
    public static class PttEncoderPropertyFactory
    {
        /// <summary>
        /// The hardware acceleration mode of a profile ("NMT.GeneralProperty.HWAMode").
        /// </summary>
        public static PttEncoderProperty<HardwareAccelerationMode> CreateHWAModeProperty(INMProfilePropertyContainer container)
        {
            return new PttEncoderProperty<HardwareAccelerationMode>(container, "NMT.GeneralProperty.HWAMode");
        }
    }
}
