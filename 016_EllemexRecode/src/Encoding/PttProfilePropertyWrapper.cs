/*
 * Holds a transcoder profile with its general and video property containers, fetched once in the
 * constructor. Audio containers are fetched from the profile on each request, by stream index.
 */
using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding.PTT
{
    /// <summary>
    /// The property containers of a transcoder profile: general, video and audio settings.
    /// </summary>
    public class PttProfilePropertyWrapper
    {
        public PttProfilePropertyWrapper(INMTranscoderProfileGeneric profile)
        {
            Profile = profile;
            GeneralPropertyContainer = profile.GetGeneralPropertyContainer();
            VideoPropertyContainer = profile.GetVideoPropertyContainer();
        }

        public INMTranscoderProfileGeneric Profile { get; private set; }
        public INMProfilePropertyContainer GeneralPropertyContainer { get; private set; }
        public INMProfilePropertyContainer VideoPropertyContainer { get; private set; }

        /// <summary>
        /// Nothing is cached here; each call asks the profile again for the container at that
        /// index.
        /// </summary>
        public INMProfilePropertyContainer AudioPropertyContainer(int index)
        {
            return Profile.GetAudioPropertyContainer(index);
        }
    }
}
