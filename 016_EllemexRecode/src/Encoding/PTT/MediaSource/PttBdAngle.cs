namespace Ellemex.Recode.Encoding
{
    using NMTTranscoderLib;

    /// <summary>
    /// One camera angle of a multi-angle Blu-ray title; it holds streams like a title.
    /// </summary>
    internal class PttBdAngle : PttBdTitle
    {
        public PttBdAngle(INMTranscoderItemConfigurator configurator, PttItem parent, PttItem previous, int internalIndex)
            : base(configurator, parent, previous, internalIndex)
        {
        }
    }
}
