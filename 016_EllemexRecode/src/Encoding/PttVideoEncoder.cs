/*
 * Exposes a transcoder profile's video settings as typed encoder properties, most of them bound to
 * a fixed NMT property name in the profile's video container. Each getter builds a new property
 * object, so nothing is cached in this class and every read or write goes through the container.
 * Three members differ. Encoding is a dedicated property type that also receives the owning
 * encoder. AspectRatio is the aspect subclass, which can pass the source aspect ratio on. Hardware
 * acceleration support is checked on the general container instead of the video one.
 */
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Encoding.PTT;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// The video settings of a transcoder profile; the encoding property knows the MP4 profile
    /// types.
    /// </summary>
    public class PttVideoEncoder : IVideoEncoder
    {
        /// <summary>
        /// Shared with the owning PttEncoder, which made it from the profile; every container used
        /// here comes from it.
        /// </summary>
        private readonly PttProfilePropertyWrapper _wrapper;
        /// <summary>
        /// This is passed on only to the encoding property.
        /// </summary>
        private readonly PttEncoder _encoder;

        public PttVideoEncoder(PttProfilePropertyWrapper wrapper, PttEncoder encoder)
        {
            _wrapper = wrapper;
            _encoder = encoder;
        }

        public bool SupportsHardwareAcceleration
        {
            // Hardware acceleration is a general profile setting, so support is checked on the
            // general container, with a new property object built on each read.
            get { return PttEncoderPropertyFactory.CreateHWAModeProperty(_wrapper.GeneralPropertyContainer).IsSupported; }
        }

        public IEncoderProperty<VideoEncoding> Encoding
        {
            // Unlike the name-bound properties below, encoding goes through a dedicated property
            // type that also receives the encoder.
            get { return new PttMp4VideoEncodingProperty(_wrapper, _encoder); }
        }

        public int MaxSubtitleStreamsSupported
        {
            // Fixed at one subtitle stream, whatever the profile holds.
            get { return 1; }
        }

        /// <summary>
        /// Each property from here on is a new wrapper over the video container bound to one NMT
        /// name. The type argument is the value type callers read and write.
        /// </summary>
        public IEncoderProperty<int> Width { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.Width"); } }
        public IEncoderProperty<int> Height { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.Height"); } }
        public IEncoderProperty<double> Framerate { get { return new PttEncoderProperty<double>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.Framerate"); } }
        public IEncoderProperty<double> Quality { get { return new PttEncoderProperty<double>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.Quality"); } }
        public IEncoderProperty<Deinterlacing> Deinterlacing { get { return new PttEncoderProperty<Deinterlacing>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.Deinterlacing"); } }
        /// <summary>
        /// This is typed as IEncoderProperty of AspectSelection but built as PttAspectProperty.
        /// Cast the result to reach SetAspectValue, which hands the transcoder the source display
        /// aspect ratio.
        /// </summary>
        public IEncoderProperty<AspectSelection> AspectRatio { get { return new PttAspectProperty(_wrapper.VideoPropertyContainer); } }
        public IEncoderProperty<EncodingPassValues> EncodingPass { get { return new PttEncoderProperty<EncodingPassValues>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.EncodingPass"); } }
        public IEncoderProperty<ResizingMethod> ResizingMethod { get { return new PttEncoderProperty<ResizingMethod>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.ResizingMethod"); } }
        public IEncoderProperty<int> Bitrate { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.Bitrate"); } }
        public IEncoderProperty<BitrateMode> BitrateMode { get { return new PttEncoderProperty<BitrateMode>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.BitrateMode"); } }
        public IEncoderProperty<bool> SquarePixelsOnly { get { return new PttEncoderProperty<bool>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.SquarePixelsOnly"); } }
        public IEncoderProperty<VideoSignalType> SignalType { get { return new PttEncoderProperty<VideoSignalType>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.SignalType"); } }
        /// <summary>
        /// These codec options are all typed int, including ones that read like on/off switches, so
        /// every value is passed as a number.
        /// </summary>
        public IEncoderProperty<int> MaxReferenceFrames { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.MaxReferenceFrames"); } }
        public IEncoderProperty<int> MaxKeyframeInterval { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.MaxKeyframeInterval"); } }
        public IEncoderProperty<int> UMotionVectors { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.UMotionVectors"); } }
        public IEncoderProperty<int> Deblocking { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.Deblocking"); } }
        public IEncoderProperty<int> DeblockingStrength { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.DeblockingStrength"); } }
        public IEncoderProperty<int> FourMotionVectorsPM { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.FourMotionVectorsPM"); } }
        public IEncoderProperty<int> BidirectPrediction { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.BidirectPrediction"); } }
        public IEncoderProperty<int> MaxConsBFrames { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.MaxConsBFrames"); } }
        public IEncoderProperty<int> Cabac { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.Cabac"); } }
        public IEncoderProperty<int> WPrediction { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.WPrediction"); } }
        public IEncoderProperty<int> InterlacedEnc { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.InterlacedEnc"); } }
        public IEncoderProperty<int> QuaterPixelPrecision { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.QuaterPixelPrecision"); } }
        public IEncoderProperty<int> GMotionCompensation { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.GMotionCompensation"); } }
        public IEncoderProperty<int> Transform8x8 { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.Transform8x8"); } }
        public IEncoderProperty<int> PictureLevel { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.PictureLevel"); } }
        /// <summary>
        /// To add a setting, add a getter in this same pattern with its NMT property name.
        /// </summary>
        public IEncoderProperty<int> MacroblockLevel { get { return new PttEncoderProperty<int>(_wrapper.VideoPropertyContainer, "NMT.VideoProperty.MacroblockLevel"); } }
    }
}
