namespace SelleVan.EditingUI
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using SelleVan.Common;
    using Strings = SelleVan.NVResources.Strings;

    /// <summary>
    /// Converter between boolean and SampleFormat
    /// if data is SampleFormat and equals ConverterParameter, return true, otherwise return false
    /// if data is bool, return ConverterParameter if true, otherwise return SampleFormat.Unknown
    /// </summary>
    [ValueConversion(typeof(SampleFormat), typeof(bool))]
    public class BoolToVideoFormatConverter : IValueConverter
    {
        /// <summary>
        /// Convert a SampleFormat to boolen
        /// </summary>
        /// <param name="value">SampleFormat</param>
        /// <param name="targetType">unused</param>
        /// <param name="parameter">SampleFormat</param>
        /// <param name="culture">unused</param>
        /// <returns>true if both SampleFormat equal, false otherwise</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Unboxing throws for null, for another enum type or for a string parameter from
                // XAML, and the catch then returns null. That null leaves the bound option state
                // indeterminate instead of false.
                SampleFormat sourceValue = (SampleFormat)value;
                SampleFormat parameterValue = (SampleFormat)parameter;
                return sourceValue == parameterValue;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Convert a boolean to SampleFormat
        /// </summary>
        /// <param name="value">boolean</param>
        /// <param name="targetType">unused</param>
        /// <param name="parameter">SampleFormat</param>
        /// <param name="culture">unused</param>
        /// <returns>SampleFormat</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // There is no try/catch: a null or non-SampleFormat parameter, or a null value, throws
            // here. Unchecking writes Unknown, so the last-written source wins when several
            // buttons share it.
            SampleFormat parameterValue = (SampleFormat)parameter;
            return (bool)value ? parameterValue : SampleFormat.Unknown;
        }
    }

    /// <summary>
    /// Converter between boolean and AudioChannel
    /// if data is AudioChannel and equals ConverterParameter, return true, otherwise return false
    /// if data is bool, return ConverterParameter if true, otherwise return AudioChannel.Auto
    /// </summary>
    [ValueConversion(typeof(AudioChannel), typeof(bool))]
    public class BoolToAudioChannelConverter : IValueConverter
    {
        /// <summary>
        /// Convert an AudioChannel to Boolean
        /// </summary>
        /// <param name="value">AudioChannel</param>
        /// <param name="targetType">unused</param>
        /// <param name="parameter">AudioChannel</param>
        /// <param name="culture">unused</param>
        /// <returns>true if both AudioChannel are equal, false otherwise</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                AudioChannel sourceValue = (AudioChannel)value;
                AudioChannel parameterValue = (AudioChannel)parameter;
                return sourceValue == parameterValue;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Convert a Boolean to AudioChanel
        /// </summary>
        /// <param name="value">boolean</param>
        /// <param name="targetType">unused</param>
        /// <param name="parameter">AudioChannel</param>
        /// <param name="culture">unused</param>
        /// <returns>AudioChannel</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unchecking writes Auto. A missing or wrong-typed parameter throws, as in
            // BoolToVideoFormatConverter.
            AudioChannel parameterValue = (AudioChannel)parameter;
            return (bool)value ? parameterValue : AudioChannel.Auto;
        }
    }

    /// <summary>
    /// Converter between VideoFormat List and VideoFormat caption
    /// </summary>
    public class FormatCaptionConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert sample format, resolution and audio channel to a string
        /// </summary>
        /// <param name="values">Array with SampleFormat, VideoResolution and AudioChannel</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>String representing the current format</returns>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            string caption = null;
            try
            {
                // An array with fewer than three values, or any value of the wrong type (for
                // example an unset value), is caught and yields a null caption.
                caption = TimelineSetting.GetFormatCaption((SampleFormat)values[0], (VideoResolution)values[1], (AudioChannel)values[2]);
            }
            catch { }

            return caption;
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value">unused</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>unused</returns>
        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException("Only support OneWay Binding");
        }
    }

    /// <summary>
    /// Converter between audio channel list and audio channel caption
    /// </summary>
    [ValueConversion(typeof(AudioChannel), typeof(string))]
    public class AudioChannelCaptionConverter : IValueConverter
    {
        /// <summary>
        /// Convert an audio channel to string
        /// AudioChannel.Auto: return empty string
        /// AudioChannel.Mono: "Mono"
        /// AudioChannel.Stereo: "Stereo"
        /// AudioChannel.Surround: "Surround"
        /// </summary>
        /// <param name="value">The audio channel</param>
        /// <param name="targetType">unused</param>
        /// <param name="parameter">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>A string representing the audio channel</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Enum.IsDefined throws on null or on a value of another type. There is no try/catch
            // here, so such a value reaches the binding engine as an exception.
            if (Enum.IsDefined(typeof(AudioChannel), value))
            {
                string captionText = String.Empty;
                switch ((AudioChannel)value)
                {
                    case AudioChannel.Mono:
                        captionText = Strings.EditingUICaptionMono;
                        break;

                    case AudioChannel.Stereo:
                        captionText = Strings.EditingUICaptionStereo;
                        break;

                    case AudioChannel.Surround:
                        captionText = Strings.EditingUICaptionSurround;
                        break;

                    // Auto and any other defined member give an empty caption; undefined values
                    // give null.
                    default:
                        break;
                }

                return captionText;
            }
            return null;
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value">unused</param>
        /// <param name="targetType">unused</param>
        /// <param name="parameter">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>unused</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException("Only support OneWay Binding");
        }
    }

    /// <summary>
    /// Convert VideoFormat and VideoResolution to a list of related VideoFrameRates.
    /// </summary>
    public class AdvancedFrameRateCollectionConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert the sample format, resolution and movie directory to a list of frame rates.
        /// MovieDirectory is currently not in use.
        /// </summary>
        /// <param name="values">Array with the sample format, video resolution and movie directory</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>List of frame rates</returns>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                SampleFormat sampleFormat = (SampleFormat)values[0];
                VideoResolution videoResolution = (VideoResolution)values[1];

                // Any resolution other than the two SD ones is looked up as Custom, because PAL
                // and NTSC are only used to pick SD frame rates. The third binding value is never
                // read.
                if ((videoResolution != VideoResolution.ResolutionStandard) && (videoResolution != VideoResolution.ResolutionWidescreen))
                {
                    sampleFormat = SampleFormat.Custom;
                }

                return FormatOptions.GetAllValidFrameRates(sampleFormat, videoResolution);
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value">unused</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>unused</returns>
        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException("Only support OneWay Binding");
        }
    }

    /// <summary>
    /// Convert VideoFormat and VideoResolution to a boolean.
    /// </summary>
    public class FrameRateCollectionCountConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert the sample format, resolution and movie directory to a boolean.
        /// MovieDirectory is currently not in use.
        /// </summary>
        /// <param name="values">Array with the sample format, video resolution and movie directory</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>Boolean indication if the count is greater than one</returns>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                SampleFormat sampleFormat = (SampleFormat)values[0];
                VideoResolution videoResolution = (VideoResolution)values[1];
                // As in AdvancedFrameRateCollectionConverter, non-SD resolutions are queried as
                // Custom. The result is true only when more than one rate is available.
                if ((videoResolution != VideoResolution.ResolutionStandard) && (videoResolution != VideoResolution.ResolutionWidescreen))
                {
                    sampleFormat = SampleFormat.Custom;
                }
                // If GetAllValidFrameRates returns null, Count throws and is caught, so the
                // binding gets null instead of false.
                return (FormatOptions.GetAllValidFrameRates(sampleFormat, videoResolution).Count > 1) ? true : false;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value">unused</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>unused</returns>
        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException("Only support OneWay Binding");
        }
    }

    /// <summary>
    /// Converter between video format and related resolution.
    /// It converts VideoFormat.PAL and the resolution to boolean.
    /// It returns true if both VideoResolution and VideoFormat match.
    /// It returns false if one of VideoResolution or VideoFormat do not match.
    /// If true and combination with VideoFormat.Unknown and ParamterValue with VideoResolution.Unknown otherwise.
    /// </summary>
    public class TVFormatPALConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert both VideoResolutin and VideoFormat to boolean.
        /// </summary>
        /// <param name="values">Array with the resolution and sample format</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">current resolution</param>
        /// <param name="culture">unused</param>
        /// <returns>True if PAL and resolution are correct, false otherwise</returns>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                VideoResolution resolution = VideoResolution.ResolutionUnknown;
                SampleFormat format = SampleFormat.Unknown;
                // An undefined or null value leaves the Unknown defaults in place instead of
                // throwing, so the result becomes false. A non-VideoResolution param still throws
                // and yields null.
                if (Enum.IsDefined(typeof(VideoResolution), values[0]))
                {
                    resolution = (VideoResolution)values[0];
                }
                if (Enum.IsDefined(typeof(SampleFormat), values[1]))
                {
                    format = (SampleFormat)values[1];
                }
                // The param says which resolution this option button stands for. True only when
                // both the bound resolution and PAL match it.
                VideoResolution parameterResolution = (VideoResolution)param;
                return ((resolution == parameterResolution) && (format == SampleFormat.PAL)) ? true : false;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value">bool</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">VideoResolution</param>
        /// <param name="culture">unused</param>
        /// <returns>array of VideoResolution and VideoFormat</returns>
        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            bool intermediateResult = (bool)value;
            // Unchecking writes Unknown to both sources, and checking writes the param resolution
            // with PAL. Binding several buttons to the same sources depends on the checked one
            // writing last.
            VideoResolution resolution = intermediateResult ? (VideoResolution)param : VideoResolution.ResolutionUnknown;
            SampleFormat format = intermediateResult ? SampleFormat.PAL : SampleFormat.Unknown;
            return new object[] { resolution, format };
        }
    }

    /// <summary>
    /// Converter between video format and related resolution.
    /// It converts VideoFormat.NTSC and the resolution to boolean.
    /// It returns true if both VideoResolution and VideoFormat match.
    /// It returns false if one of VideoResolution or VideoFormat do not match.
    /// If true and combination with VideoFormat.Unknown and ParamterValue with VideoResolution.Unknown otherwise.
    /// </summary>
    public class TVFormatNTSCConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert both VideoResolutin and VideoFormat to boolean.
        /// </summary>
        /// <param name="values">Array with the resolution and sample format</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">current resolution</param>
        /// <param name="culture">unused</param>
        /// <returns>True if NTSC and resolution are correct, false otherwise</returns>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                VideoResolution resolution = VideoResolution.ResolutionUnknown;
                SampleFormat format = SampleFormat.Unknown;
                if (Enum.IsDefined(typeof(VideoResolution), values[0]))
                {
                    resolution = (VideoResolution)values[0];
                }
                if (Enum.IsDefined(typeof(SampleFormat), values[1]))
                {
                    format = (SampleFormat)values[1];
                }
                VideoResolution parameterResolution = (VideoResolution)param;
                return ((resolution == parameterResolution) && (format == SampleFormat.NTSC)) ? true : false;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value">bool</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">VideoResolution</param>
        /// <param name="culture">unused</param>
        /// <returns>array of VideoResolution and VideoFormat</returns>
        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            bool intermediateResult = (bool)value;
            // The same pattern as the PAL converter: checked writes the param resolution with
            // NTSC, unchecked writes Unknown to both.
            VideoResolution resolution = intermediateResult ? (VideoResolution)param : VideoResolution.ResolutionUnknown;
            SampleFormat format = intermediateResult ? SampleFormat.NTSC : SampleFormat.Unknown;
            return new object[] { resolution, format };
        }
    }

    /// <summary>
    /// Converter between video frame rate and video format.
    /// </summary>
    public class VideoFramerateToFormatConverter : IValueConverter
    {
        /// <summary>
        /// Convert a video format to the frame rate. This method is not used.
        /// </summary>
        /// <param name="value">unused</param>
        /// <param name="targetType">unused</param>
        /// <param name="parameter">unused</param>
        /// <param name="culture">unused</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException("Only support OneWay Binding");
        }

        /// <summary>
        /// Convert a frame rate to a video format.
        /// </summary>
        /// <param name="value">The frame rate</param>
        /// <param name="targetType">unused</param>
        /// <param name="parameter">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>The video format</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any non-VideoFrameRate value, including null, maps to Custom, so clearing the
            // selection switches the format to Custom.
            VideoFrameRate rate = value as VideoFrameRate;
            if (rate != null)
            {
                return rate.Format;
            }
            else
            {
                return SampleFormat.Custom;
            }
        }
    }

    /// <summary>
    /// Converter between video format and string.
    /// </summary>
    public class VideoFormatToStringConverter : IValueConverter
    {
        /// <summary>
        /// Convert a video format to a string.
        /// </summary>
        /// <param name="value">The video format</param>
        /// <param name="targetType">unused</param>
        /// <param name="parameter">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>A string representing the video format</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The null check is needed because Enum.IsDefined throws on null. Unknown and other
            // defined members fall through to null.
            if ((value != null) && (Enum.IsDefined(typeof(SampleFormat), value)))
            {
                SampleFormat format = (SampleFormat)value;
                string retVal = null;
                switch (format)
                {
                    case SampleFormat.PAL:
                        retVal = Strings.EditingUIPAL;
                        break;

                    case SampleFormat.NTSC:
                        retVal = Strings.EditingUINTSC;
                        break;

                    case SampleFormat.Custom:
                        retVal = Strings.EditingUIVideoFormatCustom;
                        break;

                    default:
                        break;
                }

                return retVal;
            }

            return null;
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value">unused</param>
        /// <param name="targetType">unused</param>
        /// <param name="parameter">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>unused</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException("Only support OneWay Binding");
        }
    }

    /// <summary>
    /// Converter between resolution, sample format and string
    /// </summary>
    public class ResolutionToStringConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert both VideoResolution and SampleFormat to a string.
        /// </summary>
        /// <param name="values">The VideoResolution and SampleFormat</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>A string representing the resolution</returns>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                string captionText = null;
                VideoResolution videoResolution = (VideoResolution)values[0];
                SampleFormat sampleFormat = (SampleFormat)values[1];
                VideoResolution fixedRes = videoResolution;
                switch (fixedRes)
                {
                    case VideoResolution.ResolutionStandard:
                        // For SD, only NTSC selects the 480-line caption; PAL, Unknown and Custom
                        // all show 576 lines.
                        if (sampleFormat == SampleFormat.NTSC)
                        {
                            captionText = String.Format("{0} 720x480 4:3", Strings.EditingUIResolutionTVStandard);
                        }
                        else
                        {
                            captionText = String.Format("{0} 720x576 4:3", Strings.EditingUIResolutionTVStandard);
                        }
                        break;

                    case VideoResolution.ResolutionWidescreen:
                        if (sampleFormat == SampleFormat.NTSC)
                        {
                            captionText = String.Format("{0} 720x480 16:9", Strings.EditingUIResolutionTVWidescreen);
                        }
                        else
                        {
                            captionText = String.Format("{0} 720x576 16:9", Strings.EditingUIResolutionTVWidescreen);
                        }
                        break;

                    case VideoResolution.ResolutionHD720p:
                        captionText = String.Format("{0} 1280x720 16:9", Strings.EditingUIResolutionHDBasic);
                        break;

                    case VideoResolution.ResolutionHD1080p:
                        captionText = String.Format("{0} 1440x1080 16:9", Strings.EditingUIResolutionHDNormal);
                        break;

                    case VideoResolution.ResolutionHD1080i:
                        captionText = String.Format("{0} 1920x1080 16:9", Strings.EditingUIResolutionFullHD);
                        break;

                    case VideoResolution.ResolutionUHD_4K:
                        captionText = String.Format("{0} 3840x2160 16:9", Strings.EditingUIResolutionUHDTV_4K);
                        break;

                    case VideoResolution.ResolutionCinemaHDui7:
                        captionText = String.Format("{0} 4096x2048 2:1", Strings.EditingUIResolutionUHDTV_4K);
                        break;

                    case VideoResolution.ResolutionCinemaHDui8:
                        captionText = String.Format("{0} 4096x2160 16:9", Strings.EditingUIResolutionUHDTV_4K);
                        break;

                    case VideoResolution.ResolutionCinemaHDui9:
                        captionText = String.Format("{0} 4096x2304 16:9", Strings.EditingUIResolutionUHDTV_4K);
                        break;

                    case VideoResolution.ResolutionCustom:
                        captionText = Strings.EditingUIResolutionCustom;
                        break;

                    // Undefined resolutions, and ResolutionUniversalFormat here, leave the caption
                    // null.
                    default:
                        break;
                }

                return captionText;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value">unused</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>unused</returns>
        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException("Only support OneWay Binding");
        }
    }

    /// <summary>
    /// Converter between UHD TV resolution and a string.
    /// </summary>
    public class UHDTVResolutionToStringConverter : IValueConverter
    {
        /// <summary>
        /// Convert a video resolution to a string.
        /// </summary>
        /// <param name="value">The video resolution</param>
        /// <param name="targetType">unused</param>
        /// <param name="parameter">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>String representing the resolution</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    // An unset binding value is filtered out before the unboxing cast. Any other
                    // non-VideoResolution value throws and is caught, giving null.
                    if (value != DependencyProperty.UnsetValue)
                    {
                        string captionText = null;
                        switch ((VideoResolution)value)
                        {
                            case VideoResolution.ResolutionUHD_4K:
                                captionText = String.Format("3840 x 2160");
                                break;
                            case VideoResolution.ResolutionCinemaHDui7:
                                captionText = String.Format("4096 x 2048");
                                break;
                            case VideoResolution.ResolutionCinemaHDui8:
                                captionText = String.Format("4096 x 2160");
                                break;
                            case VideoResolution.ResolutionCinemaHDui9:
                                captionText = String.Format("4096 x 2304");
                                break;
                            case VideoResolution.ResolutionCustom:
                                captionText = Strings.EditingUIResolutionCustom;
                                break;
                            default:
                                break;
                        }
                        return captionText;
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value">unused</param>
        /// <param name="targetType">unused</param>
        /// <param name="parameter">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>unused</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException("Only support OneWay Binding");
        }
    }

    /// <summary>
    /// Converter between frame rate, resolution and string
    /// </summary>
    public class FrameRateToStringConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert FrameRate and resolution to a string.
        /// </summary>
        /// <param name="values">FrameRate and VideoResolution or MovieResolution</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>A string representing the FrameRate and resolution.</returns>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                string captionText = null;
                // The unboxing cast needs a boxed double; an int or an unset value throws and is
                // caught, so the result is null.
                double framerateHidden = (double)values[0];

                // The second value may be either enum, so the two branches use different option
                // sets. A value of any other type leaves the caption null.
                if (values[1] is VideoResolution)
                {
                    VideoResolution resolution = (VideoResolution)values[1];

                    switch (resolution)
                    {
                        case VideoResolution.ResolutionStandard:
                        case VideoResolution.ResolutionWidescreen:
                            if (DoubleUtilities.AreClose(framerateHidden, 25.0d))
                            {
                                captionText = String.Format("{0} PAL", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 29.97))
                            {
                                captionText = String.Format("{0} NTSC", framerateHidden);
                            }
                            break;

                        case VideoResolution.ResolutionHD720p:
                        case VideoResolution.ResolutionHD1080p:
                        case VideoResolution.ResolutionHD1080i:
                        case VideoResolution.ResolutionUniversalFormat:
                            if (DoubleUtilities.AreClose(Math.Round(framerateHidden, 2), 23.97) || DoubleUtilities.AreClose(Math.Round(framerateHidden, 2), 23.98))
                            {
                                // This truncates, it does not round, to two decimals, so 23.976
                                // becomes 23.97 for display. The check above accepts a rounded
                                // value of 23.97 or 23.98, so 23.976 matches.
                                framerateHidden = ((int)(framerateHidden * 100) * 1.0) / 100;
                                captionText = String.Format("24p ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 24d))
                            {
                                captionText = String.Format("24p ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 25d))
                            {
                                captionText = String.Format("50i ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 29.97))
                            {
                                captionText = String.Format("60i ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 50d))
                            {
                                captionText = String.Format("50p ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 59.94))
                            {
                                captionText = String.Format("60p ({0}fps)", framerateHidden);
                            }
                            break;

                        case VideoResolution.ResolutionUHD_4K:
                        case VideoResolution.ResolutionCinemaHDui7:
                        case VideoResolution.ResolutionCinemaHDui8:
                        case VideoResolution.ResolutionCinemaHDui9:
                            // An exact tolerance of 0.00001 is used here instead of AreClose, so
                            // only a value within 0.00001 of 23.976 gets the fixed "23.97"
                            // caption. Any other rate near 24 falls through to the next checks.
                            if (Math.Abs(framerateHidden - 23.976) < 0.00001)
                            {
                                captionText = String.Format("24p (23.97fps)");
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 24d))
                            {
                                captionText = String.Format("24p ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 25.0d))
                            {
                                captionText = String.Format("25p ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 29.97))
                            {
                                captionText = String.Format("30p ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 50.0))
                            {
                                captionText = String.Format("50p ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 59.94))
                            {
                                captionText = String.Format("60p ({0}fps)", framerateHidden);
                            }
                            break;
                        case VideoResolution.ResolutionCustom:
                            captionText = String.Format("{0}fps", framerateHidden);
                            break;
                        default:
                            break;
                    }
                }
                else if (values[1] is MovieResolution)
                {
                    MovieResolution movieResolution = (MovieResolution)values[1];
                    switch (movieResolution.OptionsResolution)
                    {
                        case OptionsResolution.ResolutionHD720p:
                        case OptionsResolution.ResolutionHD1080p:
                        case OptionsResolution.ResolutionHD1080i:
                            if (DoubleUtilities.AreClose(Math.Round(framerateHidden, 2), 23.97) || DoubleUtilities.AreClose(Math.Round(framerateHidden, 2), 23.98))
                            {
                                framerateHidden = ((int)(framerateHidden * 100) * 1.0) / 100;
                                captionText = String.Format("24p ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 24d))
                            {
                                captionText = String.Format("24p ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 25d))
                            {
                                captionText = String.Format("50i ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 29.97))
                            {
                                captionText = String.Format("60i ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 50d))
                            {
                                captionText = String.Format("50p ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 59.94))
                            {
                                captionText = String.Format("60p ({0}fps)", framerateHidden);
                            }
                            break;

                        case OptionsResolution.ResolutionUHD_4K:
                        case OptionsResolution.ResolutionCinemaHDui7:
                        case OptionsResolution.ResolutionCinemaHDui8:
                        case OptionsResolution.ResolutionCinemaHDui9:
                            if (Math.Abs(framerateHidden - 23.976) < 0.00001)
                            {
                                captionText = String.Format("24p (23.97fps)");
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 24d))
                            {
                                captionText = String.Format("24p ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 25.0d))
                            {
                                captionText = String.Format("25p ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 29.97))
                            {
                                captionText = String.Format("30p ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 50.0))
                            {
                                captionText = String.Format("50p ({0}fps)", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 59.94))
                            {
                                captionText = String.Format("60p ({0}fps)", framerateHidden);
                            }
                            break;

                        case OptionsResolution.ResolutionStandard:
                        // Unknown OptionsResolution values share the SD rule with Standard (720x576
                        // at either aspect ratio).
                        default:
                            if (DoubleUtilities.AreClose(framerateHidden, 25.0d))
                            {
                                captionText = String.Format("{0} PAL", framerateHidden);
                            }
                            else if (DoubleUtilities.AreClose(framerateHidden, 29.97))
                            {
                                captionText = String.Format("{0} NTSC", framerateHidden);
                            }
                            break;
                    }
                }

                return captionText;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value">unused</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>unused</returns>
        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException("Only support OneWay Binding");
        }
    }

    /// <summary>
    /// Converter between frame rate, resolution and string
    /// </summary>
    public class AdvandedFrameRateToStringConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert FrameRate and VideoResolution to a string.
        /// </summary>
        /// <param name="values">FrameRate and VideoResolution</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>A string representing the FrameRate and VideoResolution.</returns>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                string captionText = null;
                double framerateHidden = (double)values[0];
                // The rate is truncated to two decimals before any comparison, so 29.97003 becomes
                // 29.97 and 23.976 becomes 23.97. Every later comparison and the caption see the
                // truncated value.
                framerateHidden = ((int)(framerateHidden * 100) * 1.0) / 100;
                VideoResolution resolution = (VideoResolution)values[1];
                switch (resolution)
                {
                    case VideoResolution.ResolutionStandard:
                    case VideoResolution.ResolutionWidescreen:
                        if (DoubleUtilities.AreClose(framerateHidden, 25.0d))
                        {
                            captionText = String.Format("{0} PAL", framerateHidden);
                        }
                        else if (DoubleUtilities.AreClose(framerateHidden, 29.97))
                        {
                            captionText = String.Format("{0} NTSC", framerateHidden);
                        }
                        break;

                    case VideoResolution.ResolutionHD720p:
                    case VideoResolution.ResolutionHD1080p:
                    case VideoResolution.ResolutionHD1080i:
                    case VideoResolution.ResolutionUHD_4K:
                    case VideoResolution.ResolutionCinemaHDui7:
                    case VideoResolution.ResolutionCinemaHDui8:
                    case VideoResolution.ResolutionCinemaHDui9:
                    case VideoResolution.ResolutionCustom:
                        captionText = framerateHidden.ToString();
                        break;
                }

                return captionText;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value">unused</param>
        /// <param name="typeTarget">unused</param>
        /// <param name="param">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>unused</returns>
        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException("Only support OneWay Binding");
        }
    }

    /// <summary>
    /// Converter between boolean and AudioFormat
    /// if data is AudioFormat and equals ConverterParameter, return true, otherwise return false
    /// if data is bool, return ConverterParameter if true, otherwise return OptionsAudioFormat.Unknown
    /// </summary>
    [ValueConversion(typeof(AudioChannel), typeof(bool))]
    public class BoolToAudioFormatConverter : IValueConverter
    {
        /// <summary>
        /// Convert an AudioFormat to Boolean
        /// </summary>
        /// <param name="value">AudioFormat</param>
        /// <param name="targetType">unused</param>
        /// <param name="parameter">AudioFormat</param>
        /// <param name="culture">unused</param>
        /// <returns>true if both AudioFormat are equal, false otherwise</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                OptionsAudioFormat sourceValue = (OptionsAudioFormat)value;
                OptionsAudioFormat parameterValue = (OptionsAudioFormat)parameter;
                return sourceValue == parameterValue;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Convert a Boolean to AudioFormat
        /// </summary>
        /// <param name="value">boolean</param>
        /// <param name="targetType">unused</param>
        /// <param name="parameter">AudioFormat</param>
        /// <param name="culture">unused</param>
        /// <returns>AudioFormat</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Despite the ValueConversion attribute naming AudioChannel, this converter casts to
            // OptionsAudioFormat. Unchecking writes OptionsAudioFormat.Unknown.
            OptionsAudioFormat parameterValue = (OptionsAudioFormat)parameter;
            return (bool)value ? parameterValue : OptionsAudioFormat.Unknown;
        }
    }

    /// <summary>
    /// Converts an int to a string representation (int).
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class ValueToStringConverter : IValueConverter
    {
        /// <summary>
        /// The suffix is read once per type, so a later change to the resource culture is not
        /// reflected.
        /// </summary>
        private static string end = Strings.EditingUIDurationSettingSeconds;

        /// <summary>
        /// Convert an int into a string. Seconds is always appended.
        /// </summary>
        /// <param name="value">int</param>
        /// <param name="targetType">Does not matter.</param>
        /// <param name="parameter">Does not matter.</param>
        /// <param name="culture">Does not matter.</param>
        /// <returns>A string representing the number.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int i;
            // Round-tripping through ToString accepts any value whose text is a valid Int32, such
            // as an int or a numeric string. A double like 2.5 fails the parse and yields an empty
            // string. A null value throws here because ToString is called before any check.
            if (Int32.TryParse(value.ToString(), out i))
            {
                return string.Format("{0}{1}", i, end);
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Convert a string into an int.
        /// </summary>
        /// <param name="value">The string.</param>
        /// <param name="targetType">Does not matter.</param>
        /// <param name="parameter">Does not matter.</param>
        /// <param name="culture">Does not matter.</param>
        /// <returns>An int representing the string, or 0.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string txtValue = value as string;
            int i;
            // The suffix is trimmed character by character, as in FloatToStringConverter, so "5"
            // plus the suffix parses back to 5. Null, non-string or unparseable input returns 0
            // rather than leaving the source unchanged.
            if ((txtValue != null) && Int32.TryParse(txtValue.TrimEnd(end.ToCharArray()), out i))
            {
                return i;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Converts a double to a string representation.
    /// </summary>
    public class FloatToStringConverter : IValueConverter
    {
        private static string end = Strings.EditingUIDurationSettingSeconds;

        /// <summary>
        /// Convert a double into a string. Seconds is always appended.
        /// </summary>
        /// <param name="value">double</param>
        /// <param name="targetType">Does not matter.</param>
        /// <param name="parameter">Does not matter.</param>
        /// <param name="culture">Does not matter.</param>
        /// <returns>A string representing the number.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast requires a boxed double; an int, a null or an unset value throws
            // here, since there is no try/catch.
            double dValue = (double)value;
            // One decimal place is always shown and the value is rounded, so 2.46 displays as
            // "2.5". ConvertBack then reads back 2.5, not the original value.
            string textValue = dValue.ToString("F1", culture);
            return string.Format("{0}{1}", textValue, end);
        }

        /// <summary>
        /// Convert a string into a double.
        /// </summary>
        /// <param name="value">The string.</param>
        /// <param name="targetType">Does not matter.</param>
        /// <param name="parameter">Does not matter.</param>
        /// <param name="culture">Does not matter.</param>
        /// <returns>An double representing the string, or 1.0</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string txtValue = value as string;
            if (txtValue != null)
            {
                // TrimEnd removes any trailing characters that occur in the suffix, in any order
                // and any count, not the suffix as one string. If the suffix ends in characters
                // that are also digits or separators, they would be stripped from the number too.
                string trimmedTxtValue = txtValue.TrimEnd(end.ToCharArray());
                double dValue = Double.NaN;
                // TryParse overwrites dValue even on failure, so the NaN set above is never
                // returned; unparseable text yields 0.0, not NaN. Parsing uses the binding
                // culture, matching the "F1" formatting in Convert, so "2,5" reads back as 2.5
                // under a comma-decimal culture.
                double.TryParse(trimmedTxtValue, System.Globalization.NumberStyles.Float, culture, out dValue);
                return dValue;
            }
            else
            {
                return 1.0;
            }
        }
    }
}
