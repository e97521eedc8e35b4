/*
 * Summarizes one attribute across a set of audio streams as a display string. The value must be an
 * IEnumerable<AudioStreamAttributes> and the parameter a string naming the attribute: bitrate,
 * bitratemode, channels, samplingrate or format, matched case-insensitively. Each case collects
 * the distinct values of that attribute. Exactly one distinct value is formatted through a
 * converter or its localized description. Any other count, including an empty list, gives the
 * localized "multiple values" text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Ellemex.Recode.Encoding.PTT.MediaSource;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.Converters
{
    public class StreamAttributesToStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string ret = string.Empty;
            var list = value as IEnumerable<AudioStreamAttributes>;

            // A wrong value type, a missing parameter or an unknown attribute name returns an
            // empty string.
            if (list != null && parameter is string)
            {
                // Loaded before the switch because every case uses it as the fallback.
                var multi = StringLoader.Load("idsMultipleValues");
                switch (((string)parameter).ToLower())
                {
                    case "bitrate":
                        {
                            // Example: bitrates 128 and 128 reduce to one distinct value and are
                            // formatted, while 128 and 192 give the multiple-values text.
                            var bitRates = list.Select(i => i.BitRate).Distinct();
                            // A single bitrate of 1 or less is shown as not available instead of
                            // being formatted.
                            ret = (bitRates.Count() == 1 ? 
                                   ((int)bitRates.FirstOrDefault() > 1 ? 
                                    (string)new BitrateToStringConverter().Convert(bitRates.FirstOrDefault(), typeof(string), null, CultureInfo.CurrentCulture) : 
                                    StringLoader.Load("idsNotAvailable")) : 
                                   multi);
                        }
                        break;
                    case "bitratemode":
                        {
                            var bitRateModes = list.Select(i => i.BitRateMode).Distinct();
                            ret = (bitRateModes.Count() == 1 ? 
                                   bitRateModes.FirstOrDefault().GetLocalizedDescription() : 
                                   multi);
                        }
                        break;
                    case "channels":
                        {
                            var channels = list.Select(i => i.Channels).Distinct();
                            ret = (channels.Count() == 1 ? 
                                   channels.FirstOrDefault().GetLocalizedDescription() : 
                                   multi);
                        }
                        break;
                    case "samplingrate":
                        {
                            var samplingRates = list.Select(i => i.SamplingRate).Distinct();
                            // Unlike bitrate, a single sampling rate is always formatted, whatever
                            // its value.
                            ret = (samplingRates.Count() == 1 ? 
                                   (string)new SamplingRateToStringConverter().Convert(samplingRates.FirstOrDefault(), typeof(string), null, CultureInfo.CurrentCulture) : 
                                   multi);
                        }
                        break;
                    case "format":
                        {
                            // Format is taken from each stream's Encoding attribute.
                            var encodings = list.Select(i => i.Encoding).Distinct();
                            ret = (encodings.Count() == 1 ? 
                                   encodings.FirstOrDefault().GetLocalizedDescription() : 
                                   multi);
                        }
                        break;
                }
            }

            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
