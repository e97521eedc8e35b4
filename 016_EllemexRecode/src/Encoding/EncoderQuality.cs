using System.Collections.Generic;
using Ellemex.Recode.CommonContracts.Encoding;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// The quality presets of the output settings: a quality factor per preset (bits per pixel
    /// and frame) and the VBR quality each factor stands for.
    /// </summary>
    public static class EncoderQuality
    {
        public enum QualityFactor
        {
            Low,
            Moderate,
            Good,
            VeryGood,
        }

        /// <summary>
        /// VBR quality (0 to 1, as the jobs' qualities: 0.5 is standard) of each quality factor.
        /// </summary>
        public static readonly Dictionary<QualityFactor, double> EncodingVBRQualityMap = new Dictionary<QualityFactor, double>
        {
            { QualityFactor.Low, 0.40 },
            { QualityFactor.Moderate, 0.60 },
            { QualityFactor.Good, 0.75 },
            { QualityFactor.VeryGood, 0.90 },
        };

        /// <summary>
        /// Bits per pixel and frame of each quality factor.
        /// </summary>
        public static readonly Dictionary<QualityFactor, double> BitsPerPixelMap = new Dictionary<QualityFactor, double>
        {
            { QualityFactor.Low, 0.05 },
            { QualityFactor.Moderate, 0.08 },
            { QualityFactor.Good, 0.12 },
            { QualityFactor.VeryGood, 0.18 },
        };

        /// <summary>
        /// The bits per pixel and frame of a quality preset (MPEG-2 needs about twice as many as
        /// the newer codecs).
        /// </summary>
        public static double GetQualityFactorForQualityPreset(VideoEncoding encoding, OutputSizeTypes preset)
        {
            QualityFactor factor;
            switch (preset)
            {
                case OutputSizeTypes.Low:
                    factor = QualityFactor.Low;
                    break;
                case OutputSizeTypes.Moderate:
                    factor = QualityFactor.Moderate;
                    break;
                case OutputSizeTypes.VeryGood:
                    factor = QualityFactor.VeryGood;
                    break;
                default:
                    factor = QualityFactor.Good;
                    break;
            }
            double bitsPerPixel = BitsPerPixelMap[factor];
            return encoding == VideoEncoding.Mpeg2 || encoding == VideoEncoding.Mpeg2LibRecode ? bitsPerPixel * 2 : bitsPerPixel;
        }

        /// <summary>
        /// The bit rate of a quality factor for the encoder's size and frame rate.
        /// </summary>
        public static int QualityFactorToBitrate(this IEncoder encoder, double qualityFactor)
        {
            double pixels = (double)encoder.Video.Width.Value * encoder.Video.Height.Value;
            double frameRate = encoder.Video.Framerate.Value > 0 ? encoder.Video.Framerate.Value : 25.0;
            return (int)(pixels * frameRate * qualityFactor);
        }

        /// <summary>
        /// The bit rate of a quality value (0 to 1) within the encoder's bit rate range; without
        /// a range, the quality preset's factor scaled by the value.
        /// </summary>
        public static int QualityValueToBitrate(this IEncoder encoder, double quality, OutputSizeTypes preset)
        {
            SupportedValueRange<int> range = encoder.Video.Bitrate.Restriction == PropertyRestriction.Range ? encoder.Video.Bitrate.SupportedRange : null;
            if (range != null && range.Max > range.Min)
            {
                return range.Min + (int)((range.Max - range.Min) * quality);
            }
            double factor = GetQualityFactorForQualityPreset(VideoEncoding.H_264, preset) * quality / EncodingVBRQualityMap[QualityFactor.Good];
            return QualityFactorToBitrate(encoder, factor);
        }
    }
}
