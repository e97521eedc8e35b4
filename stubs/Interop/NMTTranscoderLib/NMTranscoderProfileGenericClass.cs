// Stand-in for the NMTTranscoder generic profile COM class: a profile whose general, video and audio containers keep the settings written to them.
namespace NMTTranscoderLib
{
    using System.Collections.Generic;

    public class NMTranscoderProfileGenericClass : INMTranscoderProfileGeneric
    {
        private readonly NMTProfilePropertyContainerClass _general = new NMTProfilePropertyContainerClass();
        private readonly NMTProfilePropertyContainerClass _video = new NMTProfilePropertyContainerClass();
        private readonly List<NMTProfilePropertyContainerClass> _audio = new List<NMTProfilePropertyContainerClass>();

        public INMProfilePropertyContainer GetGeneralPropertyContainer() { return _general; }

        public INMProfilePropertyContainer GetVideoPropertyContainer() { return _video; }

        /// <summary>
        /// The settings of the audio stream at the index (made when first asked for).
        /// </summary>
        public INMProfilePropertyContainer GetAudioPropertyContainer(int index)
        {
            while (_audio.Count <= index)
            {
                _audio.Add(new NMTProfilePropertyContainerClass());
            }
            return _audio[index];
        }
    }
}
