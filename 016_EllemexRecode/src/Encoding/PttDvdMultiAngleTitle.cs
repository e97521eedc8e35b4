using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// A DVD title with several camera angles; its children are the angles.
    /// </summary>
    class PttDvdMultiAngleTitle : PttDvdTitle
    {
        public PttDvdMultiAngleTitle(INMTranscoderItemConfigurator configurator, PttItem parent, PttItem previous)
            : base(configurator, parent, previous)
        {
        }
    }
}
