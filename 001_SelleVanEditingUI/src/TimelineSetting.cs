using System;
using System.Collections.Generic;
using SelleVan.Common;
using SelleVan.MovieOption.Interface;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Data context of the timeline settings dialog (TimelineSettingDlg): the resolution, aspect
    /// ratio and frame rate of the movie being edited, and the state the editor keeps about how the
    /// first clips set the timeline format.
    /// </summary>
    public class TimelineSetting : ViewModelBase
    {
        public const string NTSCString = "NTSC";
        public const string PALString = "PAL";

        /// <summary>
        /// Widths of the resolutions the timeline offers; other widths are taken as the closest one.
        /// </summary>
        public static readonly int[] DefinedResolutionWidths = new int[] { 720, 1080, 1280, 1440, 1920, 3840, 4096 };

        /// <summary>
        /// Heights of the 4096-wide (4K) resolutions.
        /// </summary>
        public static readonly int[] Defined4kResolutionHeights = new int[] { 2048, 2160, 2304 };

        /// <summary>
        /// The frame rates the dialog offers.
        /// </summary>
        public static readonly double[] FrameRates = new double[]
        {
            PredefinedFrameRates.Type_8, PredefinedFrameRates.Type_12, PredefinedFrameRates.Type_15, PredefinedFrameRates.Type_20,
            PredefinedFrameRates.Type_23_97, PredefinedFrameRates.Type_24, PredefinedFrameRates.Type_25, PredefinedFrameRates.Type_29_97,
            PredefinedFrameRates.Type_30, PredefinedFrameRates.Type_50, PredefinedFrameRates.Type_59_94, PredefinedFrameRates.Type_60
        };

        /// <summary>
        /// The resolutions the dialog offers, with their sizes (width, height) in the same order:
        /// the PAL line counts, which an NTSC frame rate takes as 480 (240) lines.
        /// </summary>
        public static MovieResolution[] Resolutions
        {
            get
            {
                return new MovieResolution[]
                {
                    PredefinedMovieResolutions.D1_1_4, PredefinedMovieResolutions.D1_1_2,
                    PredefinedMovieResolutions.D1_2_3_AspectRatio_4_3, PredefinedMovieResolutions.D1_2_3_AspectRatio_16_9,
                    PredefinedMovieResolutions.TVStandard_704_576_AspectRation_4_3, PredefinedMovieResolutions.TVStandard_704_576_AspectRation_16_9,
                    PredefinedMovieResolutions.TVStandard_720_576_AspectRation_4_3, PredefinedMovieResolutions.TVStandard_720_576_AspectRation_16_9,
                    PredefinedMovieResolutions.HDTV_Basic, PredefinedMovieResolutions.HDTV_Normal, PredefinedMovieResolutions.HDTV_FullHD
                };
            }
        }

        private static readonly int[,] ResolutionSizes = new int[,]
        {
            { 352, 288 }, { 352, 576 }, { 480, 576 }, { 480, 576 }, { 704, 576 }, { 704, 576 },
            { 720, 576 }, { 720, 576 }, { 1280, 720 }, { 1440, 1080 }, { 1920, 1080 }
        };

        private string _name;
        private bool _isComplete;
        private double _frameRate;
        private MovieResolution _selectedResolution;
        private CountryInfo _country;

        static TimelineSetting()
        {
            IsFirstTimelineSetting = true;
        }

        #region Static state

        public static bool IsProject { get; set; }

        /// <summary>
        /// True until the first clips have set the timeline format.
        /// </summary>
        public static bool IsFirstTimelineSetting { get; set; }

        public static DropZoneTimelineSetting FirstTimelineSetting { get; set; }

        public static DropZoneTimelineSetting DropZoneTimelineSetting { get; set; }

        public static bool IsDropFileFromWinExplorerToTL { get; set; }

        #endregion

        #region Properties

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public VideoResolution Resolution { get; set; }

        public VideoRatio AspectRatio { get; set; }

        public double FrameRate
        {
            get { return _frameRate; }
            set
            {
                _frameRate = value;
                OnPropertyChanged("FrameRate");
            }
        }

        /// <summary>
        /// The chosen entry of Resolutions, at first the one of the movie's setting; null keeps the
        /// movie's resolution.
        /// </summary>
        public MovieResolution SelectedResolution
        {
            get
            {
                MovieResolution[] resolutions = Resolutions;
                for (int i = 0; _selectedResolution == null && Setting != null && i < resolutions.Length; i++)
                {
                    if (GetResolutionSize(i, FrameRate) == Setting.Resolution
                        && (resolutions[i].AspectRatio == OptionsAspectRatio._16_9) == Setting.AspectRatio.Is16x9)
                    {
                        _selectedResolution = resolutions[i];
                    }
                }
                return _selectedResolution;
            }
            set
            {
                _selectedResolution = value;
                OnPropertyChanged("SelectedResolution");
            }
        }

        /// <summary>
        /// The countries and their TV standards (PAL or NTSC).
        /// </summary>
        public IList<CountryInfo> Countries
        {
            get { return PredefinedVideoFormatInfo.GetList(); }
        }

        /// <summary>
        /// Picking a country picks the frame rate of its TV standard: 25 for PAL, 29.97 for NTSC.
        /// </summary>
        public CountryInfo Country
        {
            get { return _country; }
            set
            {
                _country = value;
                if (value != null)
                {
                    FrameRate = value.VideoFormat == SampleFormat.NTSC ? PredefinedFrameRates.Type_29_97 : PredefinedFrameRates.Type_25;
                }
                OnPropertyChanged("Country");
            }
        }

        /// <summary>
        /// True when the dialog was closed with OK, false when the user went on to the advanced
        /// settings.
        /// </summary>
        public bool IsComplete
        {
            get { return _isComplete; }
            set
            {
                _isComplete = value;
                OnPropertyChanged("IsComplete");
            }
        }

        public IMovieSetting Setting { get; private set; }

        #endregion

        #region Static methods

        /// <summary>
        /// The timeline format of a movie setting.
        /// </summary>
        public static TimelineSetting GetTimelineSetting(IMovieSetting setting)
        {
            if (setting == null)
            {
                return null;
            }

            TimelineSetting timelineSetting = new TimelineSetting();
            timelineSetting.Setting = setting;
            timelineSetting.Resolution = TimelineFormatConverter.ConvertToVideoResolution(setting.Resolution, setting.AspectRatio, true);
            timelineSetting.AspectRatio = setting.AspectRatio.Is4x3 ? VideoRatio.Ratio_4_3 : VideoRatio.Ratio_16_9;
            timelineSetting.FrameRate = setting.FrameRate.DoubleValue;
            return timelineSetting;
        }

        /// <summary>
        /// The size of Resolutions[index]; a frame rate that is no whole number (29.97, 59.94,
        /// 23.976) is an NTSC rate, whose frames have 480 (240) lines where PAL ones have 576 (288).
        /// </summary>
        private static VMDResolution GetResolutionSize(int index, double frameRate)
        {
            int height = ResolutionSizes[index, 1];
            if (frameRate != Math.Floor(frameRate) && (height == 576 || height == 288))
            {
                height = height / 288 * 240;
            }
            return VMDResolution.FromInt(ResolutionSizes[index, 0], height);
        }

        public static bool IsUHDTV4KResolution(VideoResolution resolution)
        {
            switch (resolution)
            {
                case VideoResolution.UHDTV_4K_3840x2160:
                case VideoResolution.UHDTV_4K_4096x2048:
                case VideoResolution.UHDTV_4K_4096x2160:
                case VideoResolution.UHDTV_4K_4096x2304:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// "NTSC 1080p Stereo"-style caption of a format; parts without a caption are left out.
        /// </summary>
        public static string GetFormatCaption(SampleFormat format, VideoResolution resolution, AudioChannel channel)
        {
            List<string> parts = new List<string>();
            foreach (string part in new string[]
                {
                    CaptionStringGenerator.GetVideoModeCaption(format),
                    CaptionStringGenerator.GetAspectName(resolution),
                    CaptionStringGenerator.GetAudioChannelCaption(channel)
                })
            {
                if (!string.IsNullOrEmpty(part))
                {
                    parts.Add(part);
                }
            }
            return string.Join(" ", parts.ToArray());
        }

        /// <summary>
        /// Shows the timeline settings dialog for the current setting. With OK (or Advanced) the
        /// chosen setting is written to setting and true is returned; with Cancel false. The first
        /// clips' setting pending (FirstTimelineSetting, or LimitedTLSetting.FirstLimitedTLSetting
        /// for a limited project) is taken without the dialog: the current one with the frame rate,
        /// size and aspect ratio the clips give. A timeline movie keeps its setting when only the
        /// limited one is pending.
        /// </summary>
        public static bool SetTimeline(IMovieSetting current, bool isNew, TitleOptions defaultSetting, TitleOptions projectSetting, ref MovieSetting setting)
        {
            bool limited = projectSetting != null && projectSetting.MovieType != OptionsMovieType.TimelineMovie;
            DropZoneTimelineSetting first = limited ? LimitedTLSetting.FirstLimitedTLSetting : FirstTimelineSetting;
            if (first == null && LimitedTLSetting.FirstLimitedTLSetting != null)
            {
                return false;
            }
            if (first != null)
            {
                setting = new MovieSetting(current);
                if (first.FrameRate.DoubleValue > 0)
                {
                    setting.FrameRate = first.FrameRate;
                }
                if (first.Resolution.Width > 0 && first.Resolution.Height > 0)
                {
                    setting.Resolution = first.Resolution;
                }
                if (first.AspectRatio.Width > 0 && first.AspectRatio.Height > 0)
                {
                    setting.AspectRatio = first.AspectRatio;
                }
                return true;
            }

            TimelineSetting viewModel = GetTimelineSetting(current) ?? new TimelineSetting();
            MovieSetting named = current as MovieSetting;
            viewModel.Name = named != null && named.MovieName != null
                ? named.MovieName
                : (projectSetting != null ? projectSetting.MovieName : null);

            TimelineSettingDlg dialog = new TimelineSettingDlg();
            dialog.DataContext = viewModel;
            bool? result = dialog.ShowDialog();
            if (result != true)
            {
                return false;
            }

            setting = viewModel.BuildSetting(current);
            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The setting chosen in the dialog: the current one with the name, the frame rate and,
        /// when one is chosen, the size and aspect ratio of the selected resolution.
        /// </summary>
        public MovieSetting BuildSetting(IMovieSetting current)
        {
            MovieSetting chosen = new MovieSetting(current);
            chosen.MovieName = Name;
            if (FrameRate > 0)
            {
                chosen.FrameRate = VMDFrameRate.FromDouble(FrameRate);
            }
            int index = _selectedResolution == null ? -1 : Array.IndexOf(Resolutions, _selectedResolution);
            if (index >= 0)
            {
                chosen.Resolution = GetResolutionSize(index, FrameRate);
                chosen.AspectRatio = _selectedResolution.AspectRatio == OptionsAspectRatio._16_9 ? VMDAspectRatio.From16x9() : VMDAspectRatio.FromInt(4, 3);
            }
            return chosen;
        }

        #endregion
    }
}
