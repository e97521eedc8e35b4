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
    public class TimelineSetting : ViewModeBase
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

        private string _name;
        private bool _isComplete;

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

        public double FrameRate { get; set; }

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
        /// chosen setting is written to setting and true is returned; with Cancel false.
        /// </summary>
        public static bool SetTimeline(IMovieSetting current, bool isNew, TitleOptions defaultSetting, TitleOptions projectSetting, ref MovieSetting setting)
        {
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

            MovieSetting chosen = new MovieSetting(current);
            chosen.MovieName = viewModel.Name;
            setting = chosen;
            return true;
        }

        #endregion
    }
}
