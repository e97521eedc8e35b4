/*
 * Converts an IMetadata object into a list of (Property, value) tuples for display. An optional
 * string parameter picks the audio, video or general property subset.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Ellemex.Recode.Helper.Metadata;

namespace Ellemex.Recode.Converters
{
    public class MediaInfoToTupleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var metadata = value as IMetadata;
            // A value that is not IMetadata produces null.
            if (metadata != null)
            {
                IEnumerable<Property> properties = metadata.Properties;
                // With no parameter, all properties are kept. "audio" and "video" select their
                // subsets, and any other string selects the general set. Intersect also removes
                // duplicates and keeps the metadata's own order.
                if (parameter != null)
                {
                    switch ((string)parameter)
                    {
                        case "audio":
                            properties = properties.Intersect(Helper.Metadata.Helper.AudioProperties);
                            break;
                        case "video":
                            properties = properties.Intersect(Helper.Metadata.Helper.VideoProperties);
                            break;
                        default:
                            properties = properties.Intersect(Helper.Metadata.Helper.GeneralProperties);
                            break;
                    }
                }
                
                //property list could still contain entries, which are null or empty
                string propValue = string.Empty;

                // Where stores each value in propValue and Select reads it back. This works
                // because LINQ passes each element through both steps before taking the next one.
                // Values that are null, empty or "0" are dropped.
                return properties.Where(p => (!string.IsNullOrEmpty(propValue = metadata.GetProperty(p)) && propValue != "0")).Select(p => Tuple.Create(p, propValue)).ToList();
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
