/*
 * View model for a video file in the asset tree. It filters and sorts its children's collection
 * view by the container group's current modes, exposes grouping and filter values, and provides
 * scene detection, which replaces the file's sub-clips with ranges cut at detected scene starts. A
 * placeholder thumbnail is kept in static fields shared by all instances and swapped between dark
 * and light images when a skin-change event arrives. The constructor subscribes to that event and
 * Dispose unsubscribes. A further command launches an external application on the file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using SelleVan.AssetsManager;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using Ellemex.License;

namespace SelleVan.EditingUI
{
    public class VideoFileViewModel : AVFileViewModel, IGroupItems, IFilterItems
    {
        /// <summary>
        /// Both commands are created on first read and reused afterwards.
        /// </summary>
        protected ICommand _sceneDetectCommand = null;
        protected ICommand _openWithMTCommand = null;

        /// <summary>
        /// Shared by every video view model: one placeholder image for the current skin, with
        /// _isDark recording which skin it was loaded for.
        /// </summary>
        static FrameSource _defaultThumbnail = null;
        static bool _isDark = false;

        public VideoFileViewModel(VideoFile asset, TreeViewItemViewModel parent)
            : base(asset, parent)
        {
            // Applies the container group's current filter and sort to the children at once, then
            // listens for skin changes so the placeholder follows dark mode.
            if (this.ContainerGroup != null)
            {
                UpdateGroup(ContainerGroup.CurrentGroupMode);
            }
            // add event listener for skin color
            Editing.EditingSolution.GetEvent<SkinChangedEvent>().Subscribe(HandleSkinChanged);
        }

        /// <summary>
        /// Scene detection and opening with the external app both need a single selection and an
        /// existing source file.
        /// </summary>
        protected bool IsSceneDetectEnabled
        {
            get { return this.IsSingleItemSelected && this.IsSourceFileExist; }
        }

        protected bool IsOpenWithMTEnabled
        {
            get { return this.IsSingleItemSelected && this.IsSourceFileExist; }
        }

        #region IAssetPreviewer member

        /// <summary>
        /// Shows the video stream format's display string; non-video models fall back to the base
        /// description.
        /// </summary>
        public override string FormatDescription
        {
            get
            {
                VideoFile videoFile = _model as VideoFile;
                if (videoFile != null)
                {
                    return videoFile.VideoFormat.StreamFormat.DisplayString;
                }
                return base.FormatDescription;
            }
        }

        /// <summary>
        /// For example, a 1280 by 720 video gives "1280x720"; null for non-video models.
        /// </summary>
        public string ResolutionDescription
        {
            get
            {
                VideoFile videoFile = _model as VideoFile;
                if (videoFile != null)
                {
                    return string.Format("{0}x{1}", videoFile.Width, videoFile.Height);
                }
                return null;
            }
        }

        public VMDResolution Resolution
        {
            get
            {
                VideoFile videoFile = _model as VideoFile;
                if (videoFile != null)
                {
                    return VMDResolution.FromInt(videoFile.Width, videoFile.Height);
                }
                return default(VMDResolution);
            }
        }

        /// <summary>
        /// Loaded on first use for the skin stored in the configuration; after that it changes only
        /// through HandleSkinChanged.
        /// </summary>
        internal override FrameSource DefaultThumbnail
        {
            get
            {
                // as we have to reference NVResources, we will get it lazy
                if (_defaultThumbnail == null) UpdateDefaultThumbnail(EditingSolution.Configuration.Editing.IsDarkMode);
                return _defaultThumbnail;
            }
        }
        #endregion

        #region Properties
        public ICommand ISceneDetectCommand
        {
            get 
            {
                if (_sceneDetectCommand == null)
                    _sceneDetectCommand = new SceneDetectCommand(this, true);
                return _sceneDetectCommand; 
            }
        }

        public ICommand IOpenWithMT
        {
            get
            {
                if (_openWithMTCommand == null)
                    _openWithMTCommand = new OpenWithMTCommand(this, true);
                return _openWithMTCommand;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Reapplies filtering and sorting to the children's default collection view using the
        /// container group's current modes; without a container group nothing changes.
        /// </summary>
        internal void UpdateGroup(GroupMode groupingMode)
        {
            if (ContainerGroup == null)
            {
                return;
            }
            ICollectionView viewSource = CollectionViewSource.GetDefaultView(Children);
            if (viewSource != null)
            {
                // Clearing the filter before assigning the predicate makes the view run it again
                // over all children, so a changed filter mode takes effect.
                viewSource.Filter = null;
                viewSource.Filter = new Predicate<object>(IsItemVisible);
            }
            // Sort descriptions come from the group's current group and sort modes and their
            // directions; the helper receives the view by reference.
            MediaDataGroupSortHelper.SetSortDescription(ref viewSource,
                ContainerGroup.CurrentGroupMode, ContainerGroup.CurrentGroupbyDirection,
                ContainerGroup.CurrentSortMode, ContainerGroup.CurrentSortbyDirection);
        }

        /// <summary>
        /// With no container group every child is hidden; NoFilter or an unlisted mode shows every
        /// child. NotUsed is the negation of FilterUsed, so it keeps children whose reference count
        /// is zero.
        /// </summary>
        private bool IsItemVisible(object obj)
        {
            if (ContainerGroup == null) return false;
            FilterMode filterMode = ContainerGroup.CurrentFilterMode;
            IFilterItems item = obj as IFilterItems;
            switch (filterMode)
            {
                case FilterMode.LastImported:
                    return item.FilterLastImported;
                case FilterMode.Used:
                    return item.FilterUsed;
                case FilterMode.NotUsed:
                    return !item.FilterUsed;
                case FilterMode.Favorite:
                    return item.FilterFavorite;
                case FilterMode.NoFilter:
                default:
                    return true;
            }
        }
        #endregion

        #region Implementation of IGroupItems
        public string GroupName
        {
            get { return this.Name; }
        }

        public DateTime GroupTime
        {
            get { return this.LastWriteTime; }
        }

        public long GroupDuration
        {
            // Without an inner clip view model, the whole video stream duration is used.
            get
            {
                if (_innerClipVM == null)
                {
                    VideoFile videoFile = _model as VideoFile;
                    return videoFile != null ? videoFile.VideoStreamDuration : 0L;
                }
                // Otherwise the inner clip's own duration decides, so a file with an inner clip
                // groups by that clip's length.
                return ((SubClip)_innerClipVM.Model).Duration;
            }
        }

        public LabelType GroupColorLabel
        {
            get { return ((FileAsset)_model).Label2; }
        }

        public string GroupAITag
        {
            get
            {
                return string.Empty;
            }
        }

        public string GroupFace
        {
            get
            {
                return string.Empty;
            }
        }

        public string GroupPlace
        {
            get
            {
                return string.Empty;
            }
        }
        #endregion Implementation of IGroupItems

        #region Implementation of IFilterItems

        /// <summary>
        /// True for an import within the past seven days and not later than now.
        /// </summary>
        public bool FilterLastImported
        {
            get
            {
                DateTime now = DateTime.Now;
                DateTime lastWeek = now.AddDays(-7);
                if (ImportTime >= lastWeek && ImportTime <= now)
                {
                    return true;
                }
                return false;
            }
        }

        public bool FilterUsed
        {
            get { return (ReferenceCount > 0); }
        }

        public bool FilterFavorite
        {
            get { return IsFavorite; }
        }

        #endregion Implementation of IFilterItems

        /// <summary>
        /// Undoes the skin-change subscription made in the constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // remove event listener
            Editing.EditingSolution.GetEvent<SkinChangedEvent>().Unsubscribe(HandleSkinChanged);
        }

        /// <summary>
        /// The automation id is "Video." followed by the display name, e.g. a file named beach
        /// gives "Video.beach".
        /// </summary>
        public override string AutomationId
        {
            get { return "Video." + this.Name; }
        }

        #region private methods
        /// <summary>
        /// Returns without changes when no detection function is registered, when the model is not
        /// a VideoFile, or when detection finds no clips, so existing sub-clips are kept in those
        /// cases.
        /// </summary>
        void SceneDetection()
        {
            if (AMCMethods.ExpressFunc == null)
            {
                return;
            }

            VideoFile videoFile = _model as VideoFile;
            if (videoFile == null)
            {
                return;
            }
            
            // The detection range is the whole stream, or the inner clip's mark-in, mark-out and
            // duration when the file has one.
            long markIn = 0L;
            long markOut = videoFile.VideoStreamDuration;
            long duration = videoFile.VideoStreamDuration;
            
            if (_innerClipVM != null)
            {
                markIn = _innerClipVM.Start;
                markOut = _innerClipVM.Stop;
                duration = ((SubClip)_innerClipVM.Model).Duration;
            }

            // Modeless dialogs are asked to close before detection starts.
            bool isUserCancelled = false;
            //Send inside event to notify 3rd-modules to close modeless dialog
            AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);
            
            // Detected start times are treated as offsets from markIn, hence the added markIn
            // below.
            Collection<Common.ClipInfo> clips = AMCMethods.ExpressFunc.DoMediaDetection(Common.ExtDetectionType.SceneDetect,
                ((FileAsset)_model).FullName,
                new Common.ClipInfo() { StartTime = markIn, Duration = duration},
                ref isUserCancelled);
            if (clips.Count < 1)
            {
                return;
            }
            
            // Removing the old sub-clips and adding the new ones form one history unit, so the
            // replacement undoes as a whole.
            History.Start("Scene Detection");

            //remove all sub-clips
            videoFile.RemoveAllSubClips();

            //first sub clip
            if (clips[0].StartTime > 0L)
            {
                // A leading sub-clip covers markIn up to the first detected start when that start
                // is not at the beginning of the range.
                videoFile.AddSubClip(markIn, clips[0].StartTime + markIn);
            }

            // Each detected start runs to the next start, or to markOut for the last one. Example:
            // markIn 100, markOut 1000 and starts 50 and 300 give 100 to 150 (leading), 150 to
            // 400, and 400 to 1000.
            for (int i = 0; i < clips.Count; i++)
            {
                long subClipMarkIn = clips[i].StartTime + markIn;
                long subClipMarkOut = i + 1 < clips.Count ? clips[i + 1].StartTime + markIn : markOut;
                // Empty or reversed ranges, such as from two equal starts, are skipped.
                if (subClipMarkOut > subClipMarkIn)
                {
                    videoFile.AddSubClip(subClipMarkIn, subClipMarkOut);
                }
            }

            History.Commit();
        }
        #endregion

        /// <summary>
        /// Null entries sit between the menu groups.
        /// </summary>
        protected override List<MenuItemSource> ConstructMenu()
        {
            return new List<MenuItemSource>(new MenuItemSource[]
            {
                new MenuItemSource(Strings.EditingUIAssetMenuPretrim, this.IPretrimCommand),
                new MenuItemSource(Strings.AssetMenuOpenWithMT, this.IOpenWithMT),
                new MenuItemSource(Strings.EditingUIAssetMenuOpenWithExplorer, this.IOpenWithExplorer),
                null,
                new MenuItemSource(Strings.EditingUIAssetMenuDuplicate, this.IDuplicateCommand),
                new MenuItemSource(Strings.EditingUIAssetMenuDelete, this.IDeleteCommand), 
                new MenuItemSource(Strings.EditingUIAssetMenuRename, this.IRenameCommand),
                new MenuItemSource(Strings.EditingUIAssetMenuSceneDetection, this.ISceneDetectCommand),
                null,
                new CheckableMenuItemSource(Strings.AssetsManagerMenuItemMyFavorites, this.SetFavoriteCommand, true, this.IsAllMyFavorites),
                null,
                new ColorMenuItemSource(Strings.EditingUIAssetMenuLabel, this.IChangeLabelCommand, null)
            });
        }

        /// <summary>
        /// Every instance receives the event, but the shared image is reloaded only once: the first
        /// handler updates _isDark, so later handlers skip the reload and only raise
        /// ThumbnailSource.
        /// </summary>
        void HandleSkinChanged(SkinChangedEventArgs args)
        {
            if (_isDark != args.IsDarkMode)
            {
                UpdateDefaultThumbnail(args.IsDarkMode);
            }
            OnPropertyChanged("ThumbnailSource");
        }

        /// <summary>
        /// Replaces the shared placeholder with the dark or light image and records the skin; bound
        /// thumbnails update only once ThumbnailSource is raised.
        /// </summary>
        private void UpdateDefaultThumbnail(bool isDark)
        {
            if (isDark)
            {
                _defaultThumbnail = new FrameSource(new Uri("pack://application:,,,/NVResources;component/Image/Dark/Edit_VideoThumbnail_80x60.png"));
            }
            else
            {
                _defaultThumbnail = new FrameSource(new Uri("pack://application:,,,/NVResources;component/Image/Edit_VideoThumbnail_80x60.png"));
            }
            _isDark = isDark;
        }

        #region SceneDetectCommand
        /// <summary>
        /// Scene detect command of the video.
        /// For FeatureId_5273_VideoEditing_SmartEditing_AutomaticSceneDetection
        /// </summary>
        class SceneDetectCommand : ViewModelCommandBase<VideoFileViewModel>
        {
            public SceneDetectCommand(VideoFileViewModel viewModel, bool isBind2Enable)
                : base(viewModel, isBind2Enable)
            {}

            public override bool CanExecuteExternal(object parameter)
            {
                return this.viewModel.IsSceneDetectEnabled;
            }

            /// <summary>
            /// Outside easy mode, a trim license limit at or below zero blocks detection.
            /// </summary>
            public override void Execute(object parameter)
            {
                if (!EditingViewSolution.EditViewModel.IsEasyModeView
                    && LicenseHelper.GetLimitationValue(LicenseLimitationId.L_501_EDIT_VIDEO_LAYOUT_TRIM, false) <= 0)
                {
                    return;
                }
                this.viewModel.SceneDetection();
            }
        }
        #endregion

        class OpenWithMTCommand : ViewModelCommandBase<VideoFileViewModel>
        {
            public OpenWithMTCommand(VideoFileViewModel viewModel, bool isBind2Enable)
                : base(viewModel, isBind2Enable)
            { }

            public override bool CanExecuteExternal(object parameter)
            {
                return this.viewModel.IsOpenWithMTEnabled;
            }

            /// <summary>
            /// The usage event is tracked before the motion-tracking license check, so blocked
            /// attempts are tracked too. The external app receives the video's full path and this
            /// process's id; if it is not installed, the start screen is launched with a request
            /// naming that app, and if neither exists nothing happens.
            /// </summary>
            public override void Execute(object parameter)
            {
                GAnalyticsHelper.Instance.TrackEvent(@"Level 1", @"Open motion tracker", @"General", @"Editing screen");
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.L_595_EDIT_VIDEO_OBJECT_MOTION_TRACKING, true) <= 0)
                {
                    return;
                }

                //get app wrapper path
                string appWrapperPath = EllemexSolution.Instance.GetEllemexApplicationPath(EllemexApplicationId.MovieTemplateApp);
                string appargs;
                if(!string.IsNullOrEmpty(appWrapperPath) && File.Exists(appWrapperPath))
                {
                    appargs = string.Format("-openvideo:\"{0}\" -parentId:\"{1}\"", this.viewModel.FullName, Process.GetCurrentProcess().Id);
                    Process.Start(appWrapperPath, appargs);
                }
                else
                {
                    string startPath = EllemexSolution.Instance.GetEllemexApplicationPath(EllemexApplicationId.StartScreen);
                    if (!string.IsNullOrEmpty(startPath) && File.Exists(startPath))
                    {
                        appargs = @"""--ns-arguments={'type':'open', 'page':'update','appid':'" + (int)EllemexApplicationId.MovieTemplateApp + @"'}""";
                        Process.Start(startPath, appargs);
                    }
                }
            }
        }
    }
}
