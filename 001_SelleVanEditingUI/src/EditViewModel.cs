using System;
using System.Collections.Generic;
using System.Windows.Input;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The editing screen's view model (DataContext of Edit): holds the easy-mode model or the expert
    /// timeline of the current title, the preview, the effect palette and the property panel, and
    /// builds the movie views again each time a movie finishes loading.
    /// </summary>
    public class EditViewModel : TreeViewItemViewModel
    {
        #region Tips

        public static string DragAssetsTip
        {
            get { return Strings.GetString("EditingUI.DragAssetsTip"); }
        }

        public static string DragVisualItemsTip
        {
            get { return Strings.GetString("EditingUI.DragVisualItemsTip"); }
        }

        public static string DragReplaceTip
        {
            get { return Strings.GetString("EditingUI.DragReplaceTip"); }
        }

        public static string NoEmptyPositionTip
        {
            get { return Strings.GetString("EditingUI.NoEmptyPositionTip"); }
        }

        public static string NoEmptyPositionTipShort
        {
            get { return Strings.GetString("EditingUI.NoEmptyPositionTipShort"); }
        }

        #endregion

        private EasyModeViewModel _currentEasyModel;
        private TimelineViewModel _currentTimeline;
        private PreviewViewModel _previewViewModel;
        private EffectPaletteViewModel _effectPaletteViewModel;
        private PropertyManager _propertyViewModel;
        private MediaDataViewModel _mediaDataViewModel;
        private bool _isEffectPaletteExpanded;
        private bool _isExpandVisible;

        public EditViewModel()
            : base(null)
        {
            _previewViewModel = new PreviewViewModel(this);
            _effectPaletteViewModel = new EffectPaletteViewModel();
            _propertyViewModel = new PropertyManager();
            EditingSolution.GetEvent<EditingLoadedEvent>().Subscribe(OnMovieLoaded);
            EditingSolution.GetEvent<EditingSwitchViewModeEvent>().Subscribe(OnViewModeSwitched);
            DelegateCommand<object> importCommand = new DelegateCommand<object>(Import, CanImport);
            AssetCommands.ImportCommand.RegisterOnlyCommand(GetHashCode(), importCommand);
            AssetCommands.ImportAVCHDCommand.RegisterOnlyCommand(GetHashCode(), importCommand);
            // The tools menu's wizards work on the current movie, once one is open.
            GeneralCommands.OpenPipWizardCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(param =>
            {
                if (EditingViewSolution.Current != null)
                {
                    PipWizardHelper.DisplayPipWizard();
                }
            }));
            GeneralCommands.OpenMovieWizardCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(param =>
            {
                if (EditingViewSolution.Current != null)
                {
                    MovieWizardHelper.DiaplayMovieWizard(true);
                }
            }));
            BuildMovieViews();
        }

        public EasyModeViewModel CurrentEasyModel
        {
            get { return _currentEasyModel; }
        }

        public TimelineViewModel CurrentTimeline
        {
            get { return _currentTimeline; }
        }

        /// <summary>
        /// True while the current title is edited in easy mode.
        /// </summary>
        public bool IsEasyModeView
        {
            get { return EditingViewSolution.CurrentMovieMode == MovieMode.Easy; }
        }

        /// <summary>
        /// The view model of the shown movie view: the easy model in easy mode, else the timeline.
        /// </summary>
        public ViewModeBase CurrentViewMode
        {
            get { return IsEasyModeView ? (ViewModeBase)_currentEasyModel : _currentTimeline; }
        }

        public PreviewViewModel PreviewViewModel
        {
            get { return _previewViewModel; }
        }

        public EffectPaletteViewModel EffectPaletteViewModel
        {
            get { return _effectPaletteViewModel; }
        }

        public PropertyManager PropertyViewModel
        {
            get { return _propertyViewModel; }
        }

        /// <summary>
        /// The media library panel's model over the current movie's library; made again each time
        /// a movie finishes loading.
        /// </summary>
        public MediaDataViewModel MediaDataViewModel
        {
            get { return _mediaDataViewModel; }
        }

        public bool IsEffectPaletteExpanded
        {
            get { return _isEffectPaletteExpanded; }
            set
            {
                if (_isEffectPaletteExpanded != value)
                {
                    _isEffectPaletteExpanded = value;
                    OnPropertyChanged("IsEffectPaletteExpanded");
                }
            }
        }

        public bool IsExpandVisible
        {
            get { return _isExpandVisible; }
            set
            {
                if (_isExpandVisible != value)
                {
                    _isExpandVisible = value;
                    OnPropertyChanged("IsExpandVisible");
                }
            }
        }

        /// <summary>
        /// Direct3D 11 is a Windows graphics feature; the check reports whether the machine offers it.
        /// </summary>
        public bool IsDX11Support
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 10; }
        }

        public void CloseEditExpand()
        {
            IsExpandVisible = false;
        }

        /// <summary>
        /// The tools (wizards, rhythm, fit to music) depend on the timeline's content: their commands
        /// are asked again whether they can run.
        /// </summary>
        public void UpdateWizardToolStatus()
        {
            CommandManager.InvalidateRequerySuggested();
            OnPropertyChanged("CurrentViewMode");
        }

        /// <summary>
        /// Applies a timeline setting still pending from the first media added to the movie.
        /// </summary>
        public void CheckTimelineSetting()
        {
            TimelineSettingHelper.ChangeMovieOptionFirstTime();
        }

        public void PhotoSnapItems(List<string> filePaths)
        {
            if (_currentTimeline != null)
            {
                _currentTimeline.PhotoSnapItems(filePaths);
            }
        }

        public void ExitUI()
        {
            EditingSolution.GetEvent<EditingLoadedEvent>().Unsubscribe(OnMovieLoaded);
            EditingSolution.GetEvent<EditingSwitchViewModeEvent>().Unsubscribe(OnViewModeSwitched);
            AssetCommands.ImportCommand.UnregisterCommand(GetHashCode());
            AssetCommands.ImportAVCHDCommand.UnregisterCommand(GetHashCode());
            CloseEditExpand();
        }

        /// <summary>
        /// The library panel's import (its menu's File item, and the import the start page asks for
        /// while the movie loads) goes to the current movie's library, whose panel model is made
        /// first when it still shows another movie's library.
        /// </summary>
        private bool CanImport(object param)
        {
            UpdateMediaData();
            return _mediaDataViewModel != null && _mediaDataViewModel.CanImport(param);
        }

        private void Import(object param)
        {
            UpdateMediaData();
            if (_mediaDataViewModel != null)
            {
                _mediaDataViewModel.Import(param);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_currentEasyModel != null)
                {
                    _currentEasyModel.Dispose();
                    _currentEasyModel = null;
                }
                if (_currentTimeline != null)
                {
                    _currentTimeline.Dispose();
                    _currentTimeline = null;
                }
                if (_previewViewModel != null)
                {
                    _previewViewModel.Dispose();
                    _previewViewModel = null;
                }
            }
            base.Dispose(disposing);
        }

        private void OnMovieLoaded(EditingLoadedEventArgs args)
        {
            BuildMovieViews();
        }

        /// <summary>
        /// After EditingViewSwitcher switched the title's mode, the view of the other movie is shown.
        /// </summary>
        private void OnViewModeSwitched(EventArgs args)
        {
            BuildMovieViews();
        }

        /// <summary>
        /// The easy model shows the title's easy movie, the timeline its advanced movie; either is
        /// left null while the title has no such movie.
        /// </summary>
        private void BuildMovieViews()
        {
            EditTitle title = EditingSolution.Manager.CurrentTitle;
            if (title == null)
            {
                return;
            }

            Timeline easyMovie = title.EasyMovie == null ? null : title.EasyMovie.Movie as Timeline;
            if (easyMovie != null && (_currentEasyModel == null || _currentEasyModel.DataModel != easyMovie))
            {
                if (_currentEasyModel != null)
                {
                    _currentEasyModel.Dispose();
                }
                _currentEasyModel = new EasyModeViewModel(easyMovie, this);
                OnPropertyChanged("CurrentEasyModel");
            }

            Timeline advMovie = title.AdvMovie == null ? null : title.AdvMovie.Movie as Timeline;
            if (advMovie != null && (_currentTimeline == null || _currentTimeline.DataModel != advMovie))
            {
                if (_currentTimeline != null)
                {
                    _currentTimeline.Dispose();
                }
                _currentTimeline = new TimelineViewModel(advMovie);
                _propertyViewModel.SetDataSource(_currentTimeline);
                OnPropertyChanged("CurrentTimeline");
            }

            UpdateMediaData();
            OnPropertyChanged("CurrentViewMode");
            OnPropertyChanged("IsEasyModeView");
        }

        /// <summary>
        /// The library panel shows the current movie's library: made anew when that library changed.
        /// </summary>
        private void UpdateMediaData()
        {
            if (EditingViewSolution.Current != null && (_mediaDataViewModel == null || _mediaDataViewModel.Library != EditingViewSolution.Current.Library))
            {
                if (_mediaDataViewModel != null)
                {
                    _mediaDataViewModel.Dispose();
                }
                _mediaDataViewModel = new MediaDataViewModel(this, true);
                OnPropertyChanged("MediaDataViewModel");
                // The import menu's items ask CanImport again, which reads this panel.
                AssetCommands.ImportCommand.RaiseCanExecuteChanged();
                AssetCommands.ImportAVCHDCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
