using System;
using SelleVan.Common;
using SelleVan.MovieOption.Interface;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Timeline settings of a project whose disc or card format limits the movie (every project
    /// type but the plain timeline movie): the movie keeps its frame rate and sampling rate and
    /// takes the aspect ratio of the project.
    /// </summary>
    public class LimitedTLSetting : IDisposable
    {
        private readonly TitleOptions _projectSetting;
        private IMovieSetting _movieSetting;

        static LimitedTLSetting()
        {
            IsFirstLimitedTLSetting = true;
        }

        public LimitedTLSetting(TitleOptions projectSetting)
        {
            _projectSetting = projectSetting;
        }

        /// <summary>
        /// True until the first clips have set the format of a limited project.
        /// </summary>
        public static bool IsFirstLimitedTLSetting { get; set; }

        public static DropZoneTimelineSetting FirstLimitedTLSetting { get; set; }

        public void TrySetMovieSettings(IMovieSetting movieSetting)
        {
            _movieSetting = movieSetting;
        }

        /// <summary>
        /// Takes an item's own setting as the base when none is set yet; a setting already set wins.
        /// </summary>
        public void TryMergeMovieSettings(IMovieSetting movieSetting)
        {
            if (_movieSetting == null)
            {
                _movieSetting = movieSetting;
            }
        }

        /// <summary>
        /// The movie setting forced into the project's aspect ratio.
        /// </summary>
        public IMovieSetting ConvertToAVSettings()
        {
            MovieSetting setting = new MovieSetting(_movieSetting);
            if (_projectSetting != null)
            {
                if (_projectSetting.AspectRatio == OptionsAspectRatio.Aspect_4_3)
                {
                    setting.AspectRatio = VMDAspectRatio.From4x3();
                }
                else if (_projectSetting.AspectRatio == OptionsAspectRatio.Aspect_16_9)
                {
                    setting.AspectRatio = VMDAspectRatio.From16x9();
                }
            }
            return setting;
        }

        /// <summary>
        /// Shows the timeline settings dialog for a limited project; what is chosen is then forced
        /// into the project's limits.
        /// </summary>
        public static bool SetTimeline(IMovieSetting current, bool isNew, TitleOptions defaultSetting, TitleOptions projectSetting, ref MovieSetting setting)
        {
            MovieSetting chosen = null;
            if (!TimelineSetting.SetTimeline(current, isNew, defaultSetting, projectSetting, ref chosen))
            {
                return false;
            }

            using (LimitedTLSetting limited = new LimitedTLSetting(projectSetting))
            {
                limited.TrySetMovieSettings(chosen);
                MovieSetting limitedSetting = new MovieSetting(limited.ConvertToAVSettings());
                limitedSetting.MovieName = chosen.MovieName;
                setting = limitedSetting;
            }
            return true;
        }

        public void Dispose()
        {
            _movieSetting = null;
        }
    }
}
