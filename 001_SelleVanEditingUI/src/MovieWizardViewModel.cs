using System;
using System.Collections.ObjectModel;
using System.Linq;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Data context of the movie wizard (MovieWizardDlg): the movie themes to choose from, the
    /// chosen one with its template, and the intro and outro texts of the movie.
    /// </summary>
    public class MovieWizardViewModel : ViewModeBase
    {
        private readonly Timeline _timeline;
        private readonly ObservableCollection<MovieThemeViewModel> _themes = new ObservableCollection<MovieThemeViewModel>();
        private MovieThemeViewModel _currentThemeViewModel;
        private string _introText;
        private string _outroText;

        public MovieWizardViewModel(Timeline timeline, string appliedThemeId, string introText, string outroText = null)
        {
            _timeline = timeline;
            _introText = introText;
            _outroText = outroText;
            TemplateViewModel = new MovieTemplateViewModel();
            if (appliedThemeId != null)
            {
                SelectMovieTheme(appliedThemeId);
            }
        }

        /// <summary>
        /// The themes of the theme library; empty while no theme is installed.
        /// </summary>
        public ObservableCollection<MovieThemeViewModel> Themes
        {
            get { return _themes; }
        }

        public MovieThemeViewModel CurrentThemeViewModel
        {
            get { return _currentThemeViewModel; }
            set
            {
                _currentThemeViewModel = value;
                TemplateViewModel.Model = value != null ? value.Template : null;
                OnPropertyChanged("CurrentThemeViewModel");
            }
        }

        public MovieTemplateViewModel TemplateViewModel { get; private set; }

        public bool IsBonusThemesVisible
        {
            get { return _themes.Any(theme => theme.IsBonus); }
        }

        public string IntroText
        {
            get { return _introText; }
            set
            {
                _introText = value;
                OnPropertyChanged("IntroText");
            }
        }

        public string OutroText
        {
            get { return _outroText; }
            set
            {
                _outroText = value;
                OnPropertyChanged("OutroText");
            }
        }

        /// <summary>
        /// Makes the theme with the given id the current one; an unknown id leaves none chosen.
        /// </summary>
        public void SelectMovieTheme(string themeId)
        {
            CurrentThemeViewModel = _themes.FirstOrDefault(theme => string.Equals(theme.Id, themeId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Keeps the texts typed in the wizard with the movie, for the next time it opens.
        /// </summary>
        public void SaveDefaultOptions()
        {
            if (_timeline != null)
            {
                _timeline.SetIntroOutroText(_introText, _outroText);
            }
        }

        /// <summary>
        /// A theme of a package the licence does not include: tells the user which package it needs.
        /// </summary>
        public void ShowUpgradeThemeMessage(int productId)
        {
            System.Windows.Forms.MessageBox.Show(
                string.Format("{0} ({1})", _currentThemeViewModel != null ? _currentThemeViewModel.Name : string.Empty, productId),
                SelleVan.NVResources.Strings.EditingUIDialogSelleVan,
                System.Windows.Forms.MessageBoxButtons.OK,
                System.Windows.Forms.MessageBoxIcon.Information);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _themes.Clear();
                _currentThemeViewModel = null;
            }
            base.Dispose(disposing);
        }
    }
}
