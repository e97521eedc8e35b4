/*
 * Maps a metadata Property to a localized label. It looks up the property's resource key in a
 * static table and loads the string through StringLoader. Properties missing from the table get an
 * empty string. Any exception during the lookup or the load also yields an empty string, so a
 * binding never fails because of this converter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Ellemex.Recode.Helper.Metadata;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.Converters
{
    class MetadataPropertyToStringConverter : IValueConverter
    {
        #region Members

        /// <summary>
        /// Shared by all instances and only read after initialization. The entries are grouped as
        /// file details, duration and video, audio, and tags. A Property added elsewhere shows an
        /// empty label until it gets an entry here.
        /// </summary>
        static Dictionary<Property, string> _dictionary = new Dictionary<Property, string>
        { 
            { Property.FileName, "idsFileName" },
            { Property.FileSize, "idsFileSize" },
            { Property.FileFormat, "idsFileFormat" },
            { Property.FolderPath, "idsFolderPath" },
            { Property.LastModified, "idsLastModified" },

            { Property.Duration, "idsDurationLabel" },
            { Property.VideoCodec, "idsProfileDescriptionVideo" },
            { Property.VideoBitRate, "idsVideoBitrate" },
            { Property.VideoMaxBitrate, "idsVideoMaxBitrate" },
            { Property.VideoBitRateMode, "idsVideoBitrateMode" },
            { Property.Resolution, "idsResolution" },
            { Property.FrameRate, "idsFrameRate" },
            { Property.ScanType, "idsScanType" },
            { Property.AspectRatio, "idsAspectRatio" },
            { Property.PixelAspectRatio, "idsPixelAspectRatio" },

            { Property.AudioCodec, "idsProfileDescriptionAudio" },
            { Property.AudioBitRate, "idsAudioBitrate" },
            { Property.AudioMaxBitRate, "idsAudioMaxBitrate" },
            { Property.AudioBitRateMode, "idsAudioBitrateMode" },
            { Property.AudioChannels, "idsAudioChannelsX" },
            { Property.AudioSampleRate, "idsSamplingRateLabel" },

            { Property.Album, "idsAlbumLabel" },
            { Property.Artist, "idsArtistLabel" },
            { Property.TrackNumber, "idsTrackNumber" },
            { Property.Genre, "idsGenre" },
            { Property.ProductionYear, "idsProductionYear" },
        };

        #endregion

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string ret = string.Empty;
            try
            {
                string resourceKey = string.Empty;
                // Unboxing a null or a non-Property value throws, and the empty catch turns that
                // into an empty result.
                if (_dictionary.TryGetValue((Property)value, out resourceKey))
                {
                    ret = StringLoader.Load(resourceKey);
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
