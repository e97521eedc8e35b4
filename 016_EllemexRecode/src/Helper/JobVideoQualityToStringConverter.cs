/*
 * Builds the quality text shown for a media job: a constant-quality value, a bitrate mode with its
 * bitrate, or a DVD compression percentage, with an empty string as the fallback.
 */
using System;
using System.Windows.Data;
using Ellemex.Recode.ViewModels;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Converters;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.JobManager.DeviceProfiles;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.Resources;
using System.Globalization;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Convert video quality number to meaningful text
    /// </summary>
    public class JobVideoQualityToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string videoQualityText = string.Empty;

            // An empty string, never null, is returned for a null value, for a non-string target
            // and for any value that is not a MediaContentJobVM.
            if (value == null) return videoQualityText;
            if (targetType != typeof(string)) return videoQualityText;

            MediaContentJobVM job = value as MediaContentJobVM;

            if (job == null) return videoQualityText;

            // A job without an encoder gets a null default encoder, and the checks below then
            // leave the text empty for non-DVD output.
            IEncoder defaultEncoder = job.Encoder != null ? job.Encoder.Default : null;

            if (job.OutputIsDVD == false)
            {
                BitrateMode bitrateMode = job.CurrentBaseProfileInfo.VideoBitRateModeID.ID;

                // CQP shows the encoder's quality value with at most two decimals; for example
                // 23.456 becomes "23.46" and 20 becomes "20".
                if (bitrateMode == BitrateMode.CQP)
                {
                    if (defaultEncoder != null && defaultEncoder.Video.Quality.IsSupported)
                        videoQualityText = String.Format("{0:0.##}", defaultEncoder.Video.Quality.Value);
                }
                else
                {
                    // Other modes show the localized mode name, a comma and the bitrate text
                    // produced by BitrateToStringConverter. If the encoder does not support
                    // bitrate, the text stays empty.
                    if (defaultEncoder != null && defaultEncoder.Video.Bitrate.IsSupported)
                    {
                        videoQualityText = bitrateMode.GetLocalizedDescription();
                        videoQualityText += ", ";
                        videoQualityText += (string)new BitrateToStringConverter().Convert(defaultEncoder.Video.Bitrate.Value,
                            typeof(string), null, culture);
                    }
                }
            }
            else if (job.MediaSource is ICompressableItem)
            {
                // DVD output shows the source's compression ratio as a whole percentage, e.g.
                // 0.853 gives 85%, with spacing set by the current culture. If the source is not
                // an ICompressableItem, the text stays empty.
                videoQualityText = String.Format("{0:P0}", (job.MediaSource as ICompressableItem).CompressionRatio);
            }
            return videoQualityText;
        }

        /// <summary>
        /// Only one-way conversion is supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
