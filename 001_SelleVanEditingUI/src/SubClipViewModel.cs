/*
 * View model for a sub-clip, a marked range of a file, shown under its file's view model in the
 * asset tree. It reads range, duration and label from the SubClip model, and forwards file-level
 * details (format, full name, reference count, import and write times, audio metadata, default
 * thumbnail) to its parent view model. Trimming opens a pre-trim dialog whose result event writes
 * MarkIn and MarkOut in one history step; the resulting model property change then refreshes
 * Duration and regrouping. The remove, label and pretrim commands, and the double-click handler,
 * first check the edit mode and the trim license limit before acting.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Ellemex.License;
using SelleVan.AssetsManager;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using SelleVan.Preview.Interface;

namespace SelleVan.EditingUI
{
    public class SubClipViewModel : MediaAssetViewModel, ILabelable, IAssetPreviewer, IGroupItems, IFilterItems
        , IAudioGroupItems, IAudioFilterItems
    {
        /// <summary>
        /// Whether the row is shown; it starts false unless the constructor finds the parent file
        /// already expanded.
        /// </summary>
        bool _isVisible;

        public SubClipViewModel(SubClip asset, TreeViewItemViewModel parent)
            : base(asset, parent)
        {
            // Only an AVFileViewModel parent carries the expanded state; with any other parent, or
            // a collapsed one, the sub-clip starts hidden.
            AVFileViewModel fileVM = parent as AVFileViewModel;
            if (fileVM != null && fileVM.IsSubClipExpanded)
            {
                IsVisible = true;
            }
        }

        /// <summary>
        /// Formatted from the model's Duration, which changes when MarkIn or MarkOut change (see
        /// Model_PropertyChanged).
        /// </summary>
        public string Duration
        {
            get { return AssetPaletteHelper.ConvertDurationToString(((SubClip)_model).Duration); }
        }

        /// <summary>
        /// The raw duration value, for callers that need a number rather than the formatted string.
        /// </summary>
        public long LongDuration
        {
            get { return ((SubClip)_model).Duration; }
        }

        /// <summary>
        /// The file the sub-clip was cut from; the resolution members and IsSourceFileExist read
        /// it.
        /// </summary>
        public FileAsset FileAsset
        {
            get { return ((SubClip)_model).FileAsset; }
        }

        /// <summary>
        /// Width and height of the source video as "WxH", e.g. 1920 by 1080 gives "1920x1080"; null
        /// when the source is not a VideoFile.
        /// </summary>
        public string ResolutionDescription
        {
            get
            {
                if (FileAsset != null)
                {
                    VideoFile videoFile = FileAsset as VideoFile;
                    if (videoFile != null)
                    {
                        return string.Format("{0}x{1}", videoFile.Width, videoFile.Height);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Built from the source video's width and height; the type's default value is returned
        /// when the source is not a VideoFile.
        /// </summary>
        public VMDResolution Resolution
        {
            get
            {
                if (FileAsset != null)
                {
                    VideoFile videoFile = FileAsset as VideoFile;
                    if (videoFile != null)
                    {
                        return VMDResolution.FromInt(videoFile.Width, videoFile.Height);
                    }
                }
                return default(VMDResolution);
            }
        }

        /// <summary>
        /// Renaming is off while the source file is missing, whatever the base allows.
        /// </summary>
        protected override bool IsRenameEnabled
        {
            get
            {
                if (!IsSourceFileExist) return false;
                return base.IsRenameEnabled;
            }
        }

        protected bool IsChangeLabelEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Uses the parent asset view model's placeholder image, so a sub-clip shows the same
        /// default picture as its file.
        /// </summary>
        internal override FrameSource DefaultThumbnail
        {
            get
            {
                AssetViewModel parentVM = Parent as AssetViewModel;
                if (parentVM != null) return parentVM.DefaultThumbnail;
                return base.DefaultThumbnail;
            }
        }

        /// <summary>
        /// With the source file missing, the placeholder is shown instead of the base thumbnail.
        /// </summary>
        public override FrameSource ThumbnailSource
        {
            get
            {
                if (!IsSourceFileExist) return DefaultThumbnail;
                return base.ThumbnailSource;
            }
        }
                
        /// <summary>
        /// The setter raises IsVisible on every set, even when the value is unchanged.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// A new command object is built on each read; executing it removes this sub-clip through
        /// its parent file view model.
        /// </summary>
        public override ICommand RemoveSelfCommand
        {
            get { return new SubClipRemoveSelfCommand(this, true); }
        }

        /// <summary>
        /// Built anew on each read, like RemoveSelfCommand.
        /// </summary>
        public ICommand IChangeLabelCommand
        {
            get { return new ChangeLabelCommand(this, true); }
        }

        public ICommand IMouseDoubleClickCommand
        {
            get { return new DelegateCommand<object>(OnMouseDoubleClicked); }
        }

        public ICommand IPretrimCommand
        {
            get { return new PretrimCommand(this, true); }
        }

        /// <summary>
        /// Only an AVFileViewModel parent owns the sub-clip list; under any other parent nothing
        /// happens.
        /// </summary>
        private void RemoveSelf()
        {
            AVFileViewModel parentVM = Parent as AVFileViewModel;
            if (parentVM != null)
            {
                parentVM.RemoveSubClip(_model as SubClip);
            }
        }

        /// <summary>
        /// Raises the three properties that depend on whether the source file exists, so bindings
        /// re-read them after the file appears or disappears.
        /// </summary>
        internal void OnSourceFileChanged()
        {
            OnPropertyChanged("IsSourceFileExist");
            OnPropertyChanged("ThumbnailSource");
            OnPropertyChanged("PreviewThumbnail");
        }

        /// <summary>
        /// Outside easy mode, a trim license limit at or below zero blocks the action. A missing
        /// source file is handed to the parent file view model's missing-file handling instead of
        /// opening the trim dialog.
        /// </summary>
        protected virtual void OnMouseDoubleClicked(object sender)
        {
            if (!EditingViewSolution.EditViewModel.IsEasyModeView
                && LicenseHelper.GetLimitationValue(LicenseLimitationId.L_501_EDIT_VIDEO_LAYOUT_TRIM, false) <= 0)
            {
                return;
            }

            if (!IsSourceFileExist)
            {
                FileAssetViewModel vm = Parent as FileAssetViewModel;
                if (vm != null) vm.HandleFileMissed();
                return;
            }
            PreTrim();
        }

        /// <summary>
        /// The handler is subscribed only around ShowPreTrimDlg and runs on the publishing thread,
        /// so trim results published during the dialog reach this sub-clip and later ones do not.
        /// </summary>
        private void PreTrim()
        {
            Editing.EditingSolution.GetEvent<PreTrimActionEvent>().Subscribe(HandlePreTrimActionEvent, ThreadOption.PublisherThread, true);
            PreTrimHelper.ShowPreTrimDlg(_model.AssetID);
            Editing.EditingSolution.GetEvent<PreTrimActionEvent>().Unsubscribe(HandlePreTrimActionEvent);
        }

        /// <summary>
        /// Ignores every action but SetTrimInfo. Parameter1 and Parameter2 carry the new MarkIn and
        /// MarkOut as boxed longs; both are written between History.Start and Commit, so the trim
        /// undoes as one step.
        /// </summary>
        private void HandlePreTrimActionEvent(PreTrimActionEventArgs arg)
        {
            if (arg.PreTrimAction != PreTrimAction.SetTrimInfo)
            {
                return;
            }
            SubClip sc = _model as SubClip;
            if (sc != null)
            {
                History.Start("Change the MarkIn and MarkOut");
                sc.MarkIn = (long)arg.Parameter1;
                sc.MarkOut = (long)arg.Parameter2;
                History.Commit();
            }
        }

        /// <summary>
        /// Menu order is pretrim, delete, rename, favorite and label, with null entries between the
        /// groups.
        /// </summary>
        protected override List<MenuItemSource> ConstructMenu()
        {
            return new List<MenuItemSource>(new MenuItemSource[] { 
                new MenuItemSource(Strings.EditingUIAssetMenuPretrim, this.IPretrimCommand),
                null,
                new MenuItemSource(Strings.EditingUIAssetMenuDelete, this.RemoveSelfCommand),
                new MenuItemSource(Strings.EditingUIAssetMenuRename, this.IRenameCommand), 
                new CheckableMenuItemSource(Strings.AssetsManagerMenuItemMyFavorites, this.SetFavoriteCommand, true,this.IsAllMyFavorites), 
                null,
                new ColorMenuItemSource(Strings.EditingUIAssetMenuLabel, this.IChangeLabelCommand, null)
            });
        }
        /// <summary>
        /// Refreshes SelectedLabel each time the menu opens, so the color item reflects the current
        /// labels.
        /// </summary>
        protected override void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            base.ContextMenu_Opened(sender, e);
            UpdateSelectedLabel();
        }

        /// <summary>
        /// PreviewThumbnail mirrors ThumbnailSource, so it is raised alongside it.
        /// </summary>
        protected override void OnThumbnailChanged()
        {
            base.OnThumbnailChanged();
            OnPropertyChanged("PreviewThumbnail");
        }
        
        /// <summary>
        /// MarkIn and MarkOut define the duration, so a change to either refreshes Duration and
        /// asks the container group to update its duration grouping.
        /// </summary>
        protected override void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.Model_PropertyChanged(sender, e);
            if (e.PropertyName.Equals("MarkIn") || e.PropertyName.Equals("MarkOut"))
            {
                OnPropertyChanged("Duration");
                if (ContainerGroup != null)
                {
                    ContainerGroup.UpdateGroupAccordingGroupProperty(GroupMode.Duration);
                }
            }
        }

        /// <summary>
        /// In list mode, a sub-clip of a collapsed file is not on screen, so it never counts as
        /// overlapping the rectangle; otherwise the base check decides.
        /// </summary>
        internal override bool IsOverlayWithIn(FrameworkElement relatedView, Rect rect)
        {
            MediaDataViewModel parentDataVM = FindParent<MediaDataViewModel>();
            if (parentDataVM != null && parentDataVM.ViewMode == AssetsViewMode.ListMode)
            {
                AVFileViewModel fileVM = FindParent<AVFileViewModel>();
                if (fileVM != null && !fileVM.IsSubClipExpanded)
                {
                    return false;
                }
            }
            return base.IsOverlayWithIn(relatedView, rect);
        }

        #region Implementation of ILabelable

        /// <summary>
        /// Converts between the model's label value and a brush for the UI; the setter writes
        /// straight to the model.
        /// </summary>
        public Brush Label2
        {
            get { return AssetPaletteHelper.ConvertLabelToBrush(((SubClip)_model).Label2); }
            set { ((SubClip)_model).Label2 = AssetPaletteHelper.ConvertBrushToLabel(value); }
        }

        /// <summary>
        /// History.Start is given a callback that regroups the container by label. The brush is
        /// applied through the container group inside the history unit, and an open context menu is
        /// then closed so the pick ends the menu.
        /// </summary>
        public void ChangeLabel(Brush brush)
        {
            History.Start("UndoUnit_ChangeLabel", () =>
            {
                if (ContainerGroup != null)
                    ContainerGroup.UpdateGroupAccordingGroupProperty(GroupMode.Label);
            });
            ContainerGroup.SetLabels(brush);
            History.Commit();

            if (View.ContextMenu != null && View.ContextMenu.IsOpen)
            {
                View.ContextMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Read from the container group rather than from this item's own label.
        /// </summary>
        public Brush SelectedLabel
        {
            get { return ContainerGroup.GetSelectedLabel(); }
        }

        public void UpdateSelectedLabel()
        {
            OnPropertyChanged("SelectedLabel");
        }

        #endregion Implementation of ILabelable

        #region Implementation of IAssetPreviewer

        /// <summary>
        /// Each read first asks the file asset to refresh its file state, so the result follows the
        /// disk at that moment. Rename, thumbnail, double-click and pretrim checks all read it.
        /// </summary>
        public bool IsSourceFileExist
        {
            get
            {
                FileAsset.OnFileChanged();
                return FileAsset.IsSourceFileExist;
            }
        }

        /// <summary>
        /// Format, reference count and full name come from the parent's previewer; without one they
        /// fall back to an empty string or zero.
        /// </summary>
        public string FormatDescription
        {
            get
            {
                IAssetPreviewer assetVM = Parent as IAssetPreviewer;
                if (assetVM != null) return assetVM.FormatDescription;
                return string.Empty;
            }
        }

        public int ReferenceCount
        {
            get
            {
                IAssetPreviewer assetVM = Parent as IAssetPreviewer;
                return assetVM != null ? assetVM.ReferenceCount : 0;
            }
        }

        /// <summary>
        /// Re-raises ReferenceCount, which FilterUsed and FilterAudioUsed also depend on.
        /// </summary>
        internal void OnReferenceCountChanged()
        {
            OnPropertyChanged("ReferenceCount");
        }

        public string FullName
        {
            get
            {
                IAssetPreviewer assetVM = Parent as IAssetPreviewer;
                if (assetVM != null) return assetVM.FullName;
                return string.Empty;
            }
        }

        public MediaTypes MediaType
        {
            get { return Type; }
        }

        /// <summary>
        /// Same object as ThumbnailSource, so it also shows the placeholder when the source file is
        /// missing.
        /// </summary>
        public FrameSource PreviewThumbnail
        {
            get { return ThumbnailSource; }
        }

        #endregion Implementation of IAssetPreviewer

        #region Implementation of IGroupItems

        /// <summary>
        /// Start and Stop expose the mark-in and mark-out positions of the sub-clip.
        /// </summary>
        public long Start
        {
            get { return ((SubClip)_model).MarkIn; }
        }

        public long Stop
        {
            get { return ((SubClip)_model).MarkOut; }
        }

        public Asset Asset
        {
            get { return _model; }
        }

        public string GroupName
        {
            get { return this.Name; }
        }

        /// <summary>
        /// Time grouping uses the parent file's last write time; the parent must be a
        /// FileAssetViewModel for the cast to succeed.
        /// </summary>
        public DateTime GroupTime
        {
            get { return ((FileAssetViewModel)Parent).LastWriteTime; }
        }

        public long GroupDuration
        {
            get { return ((SubClip)_model).Duration; }
        }

        public LabelType GroupColorLabel
        {
            get { return ((SubClip)_model).Label2; }
        }

        /// <summary>
        /// Sub-clips carry no AI tag, face or place data, so these values are empty strings.
        /// </summary>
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
        /// True when the parent file was imported within the last seven days and not later than
        /// now: an import six days ago passes, one eight days ago fails, and a future import time
        /// fails too.
        /// </summary>
        public bool FilterLastImported
        {
            get
            {
                DateTime now = DateTime.Now;
                DateTime lastWeek = now.AddDays(-7);
                DateTime current = ((FileAssetViewModel)Parent).ImportTime;
                if (current >= lastWeek && current <= now)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Counts as used when the parent's reference count is above zero.
        /// </summary>
        public bool FilterUsed
        {
            get { return (ReferenceCount > 0); }
        }

        public bool FilterFavorite
        {
            get { return IsFavorite; }
        }

        #endregion Implementation of IFilterItems

        #region Implementation of IAudioGruopItems

        public string GroupAudioName
        {
            get { return Name; }
        }

        /// <summary>
        /// Audio type grouping uses the parent's runtime type, so a sub-clip groups with its file's
        /// kind.
        /// </summary>
        public Type GroupAudioType
        {
            get
            {
                return Parent.GetType();
            }
        }

        /// <summary>
        /// Album, artist and genre come from the parent, which must implement IAudioGroupItems.
        /// </summary>
        public string GroupAudioAlbum
        {
            get
            {
                return ((IAudioGroupItems)Parent).GroupAudioAlbum;
            }
        }

        public string GroupAudioArtist
        {
            get
            {
                return ((IAudioGroupItems)Parent).GroupAudioArtist;
            }
        }

        public string GroupAudioGenre
        {
            get
            {
                return ((IAudioGroupItems)Parent).GroupAudioGenre;
            }
        }

        public long GroupAudioDuration
        {
            get { return ((SubClip)_model).Duration; }
        }

        public LabelType GroupAudioColorLabel
        {
            get { return ((SubClip)_model).Label2; }
        }

        #endregion Implementation of IAudioGruopItems

        #region Implementation of IAudioFilterItems

        /// <summary>
        /// Same seven-day window as FilterLastImported, read from the parent's import time.
        /// </summary>
        public bool FilterAudioLastImported
        {
            get
            {
                DateTime now = DateTime.Now;
                DateTime lastWeek = now.AddDays(-7);
                DateTime current = ((FileAssetViewModel)Parent).ImportTime;
                if (current >= lastWeek && current <= now)
                {
                    return true;
                }
                return false;
            }
        }

        public bool FilterAudioUsed
        {
            get { return ReferenceCount > 0; }
        }

        public bool FilterAudioFavorite
        {
            get { return IsFavorite; }
        }

        /// <summary>
        /// Sample music and my music are told apart only by the parent view model's type.
        /// </summary>
        public bool FilterAudioSampleMusic
        {
            get { return Parent is MusicAssetViewModel; }
        }

        public bool FilterAudioMyMusic
        {
            get { return Parent is AudioFileViewModel; }
        }

        #endregion Implementation of IAudioFilterItems

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region SubClipRemoveSelfCommand

        private class SubClipRemoveSelfCommand : ViewModelCommandBase<SubClipViewModel>
        {
            public SubClipRemoveSelfCommand(SubClipViewModel viewModel, bool isBind2Enable)
                : base(viewModel, isBind2Enable)
            {
            }

            /// <summary>
            /// Outside easy mode, a trim license limit at or below zero makes removal do nothing.
            /// </summary>
            public override void Execute(object parameter)
            {
                if (!EditingViewSolution.EditViewModel.IsEasyModeView
                    && LicenseHelper.GetLimitationValue(LicenseLimitationId.L_501_EDIT_VIDEO_LAYOUT_TRIM, false) <= 0)
                {
                    return;
                }
                viewModel.RemoveSelf();
            }
        }

        #endregion

        #region ChangeLabelCommand

        private class ChangeLabelCommand : ViewModelCommandBase<SubClipViewModel>
        {
            public ChangeLabelCommand(SubClipViewModel viewModel, bool isBind2Enable)
                : base(viewModel, isBind2Enable)
            {
            }

            /// <summary>
            /// Always true here, because IsChangeLabelEnabled returns true.
            /// </summary>
            public override bool CanExecuteExternal(object parameter)
            {
                if (viewModel.IsChangeLabelEnabled) return true;
                return false;
            }

            /// <summary>
            /// The chosen color arrives as the command parameter; anything that is not a Brush is
            /// ignored.
            /// </summary>
            public override void Execute(object parameter)
            {
                if (!EditingViewSolution.EditViewModel.IsEasyModeView
                    && LicenseHelper.GetLimitationValue(LicenseLimitationId.L_501_EDIT_VIDEO_LAYOUT_TRIM, false) <= 0)
                {
                    return;
                }
                Brush brush = parameter as Brush;
                if (brush != null)
                {
                    viewModel.ChangeLabel(brush);
                }
            }
        }

        #endregion

        #region PretrimCommand
        /// <summary>
        /// Trim command
        /// To edit the mark in mark out
        /// </summary>
        class PretrimCommand : ViewModelCommandBase<SubClipViewModel>
        {
            public PretrimCommand(SubClipViewModel viewModel, bool isBind2Enable) :
                base(viewModel, isBind2Enable)
            {
            }
            /// <summary>
            /// Pretrim needs an existing source file and exactly one selected item.
            /// </summary>
            public override bool CanExecuteExternal(object parameter)
            {
                return viewModel.IsSourceFileExist && viewModel.IsSingleItemSelected;
            }

            public override void Execute(object parameter)
            {
                if (!EditingViewSolution.EditViewModel.IsEasyModeView
                    && LicenseHelper.GetLimitationValue(LicenseLimitationId.L_501_EDIT_VIDEO_LAYOUT_TRIM, false) <= 0)
                {
                    return;
                }
                viewModel.PreTrim();
            }
        }
        #endregion
    }
}
