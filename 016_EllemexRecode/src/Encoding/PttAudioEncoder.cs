/*
 * Exposes the audio settings of one profile property container as typed encoder properties, each
 * bound to a fixed NMT property name. Every getter builds a new property object over the same
 * container, so nothing is cached in this class.
 */
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Encoding.PTT;
using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// The audio settings of a transcoder profile.
    /// </summary>
    public class PttAudioEncoder : IAudioEncoder
    {
        /// <summary>
        /// When this object is made by PttEncoder.Audio, the container belongs to the audio stream
        /// at the index asked for.
        /// </summary>
        private readonly INMProfilePropertyContainer _container;

        public PttAudioEncoder(INMProfilePropertyContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// Each access returns a new property object, so keep it in a local when reading and
        /// writing it several times.
        /// </summary>
        public IEncoderProperty<int> Bitrate { get { return new PttEncoderProperty<int>(_container, "NMT.AudioProperty.Bitrate"); } }
        public IEncoderProperty<BitrateMode> BitrateMode { get { return new PttEncoderProperty<BitrateMode>(_container, "NMT.AudioProperty.BitrateMode"); } }
        public IEncoderProperty<int> SampleRate { get { return new PttEncoderProperty<int>(_container, "NMT.AudioProperty.SampleRate"); } }
        public IEncoderProperty<int> BitsPerSample { get { return new PttEncoderProperty<int>(_container, "NMT.AudioProperty.BitsPerSample"); } }
        public IEncoderProperty<AudioChannel> Channels { get { return new PttEncoderProperty<AudioChannel>(_container, "NMT.AudioProperty.Channels"); } }
        public IEncoderProperty<AudioEncoding> Encoding { get { return new PttEncoderProperty<AudioEncoding>(_container, "NMT.AudioProperty.Encoding"); } }
        public IEncoderProperty<double> Quality { get { return new PttEncoderProperty<double>(_container, "NMT.AudioProperty.Quality"); } }
        public IEncoderProperty<double> Compression { get { return new PttEncoderProperty<double>(_container, "NMT.AudioProperty.Compression"); } }
        public IEncoderProperty<double> AmpFactor { get { return new PttEncoderProperty<double>(_container, "NMT.AudioProperty.AmpFactor"); } }
        public IEncoderProperty<bool> Passthrough { get { return new PttEncoderProperty<bool>(_container, "NMT.AudioProperty.Passthrough"); } }
    }
}
