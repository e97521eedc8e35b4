namespace Ellemex.Recode.Encoding
{
    using NMTTranscoderLib;

    /// <summary>
    /// A Blu-ray title with several camera angles; its children are the angles.
    /// </summary>
    internal class PttBdMultiangleTitle : PttBdItem
    {
        public PttBdMultiangleTitle(INMTranscoderItemConfigurator configurator, PttItem parent, PttItem previous, int internalIndex)
            : base(configurator, parent, previous, internalIndex)
        {
        }
    }
}
