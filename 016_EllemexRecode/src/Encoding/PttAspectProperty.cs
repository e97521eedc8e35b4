using Ellemex.Recode.CommonContracts.Encoding;
using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding.PTT
{
    /// <summary>
    /// The aspect ratio setting of a profile, which also takes the source's display aspect ratio.
    /// </summary>
    public class PttAspectProperty : PttEncoderProperty<AspectSelection>
    {
        public PttAspectProperty(INMProfilePropertyContainer container)
            : base(container, "NMT.VideoProperty.AspectRatio")
        {
        }

        /// <summary>
        /// Gives the transcoder the source's display aspect ratio (inverted for a turned video).
        /// </summary>
        public void SetAspectValue(double displayAspectRatio, bool asIs)
        {
            double value = asIs || displayAspectRatio == 0.0 ? displayAspectRatio : 1.0 / displayAspectRatio;
            if (IsSupported && !IsReadOnly)
            {
                _container.set_PropertyValue("NMT.VideoProperty.SourceDisplayAspectRatio", value);
            }
        }
    }
}
