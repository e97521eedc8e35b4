using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// One camera angle of a multi-angle DVD title; it holds streams like a title.
    /// </summary>
    class PttDvdAngle : PttDvdTitle
    {
        public PttDvdAngle(INMTranscoderItemConfigurator configurator, PttItem parent, PttItem previous)
            : base(configurator, parent, previous)
        {
        }
    }
}
