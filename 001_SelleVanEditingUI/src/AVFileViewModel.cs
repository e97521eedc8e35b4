/*
 * Wraps an audio/video file asset for the media tree, with one SubClipViewModel child for each
 * sub-clip. The children are kept in step with the model's ReadOnlySubClips through a
 * collection-changed handler. When the file has an inner clip, timing, thumbnail, drag source and
 * Asset are taken from a view model of that clip, and its Duration and ThumbnailSource change
 * notices are passed on as this object's own. The IsSubClipExpanded dependency property shows or
 * hides the children. A duplicate command adds a new sub-clip inside an undo unit. Dispose removes
 * the handlers that the constructor adds.
 */
using System;
using System.Linq;

using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Assets.Interface;
using Ellemex.License;

namespace SelleVan.EditingUI
{
    public class AVFileViewModel : FileAssetViewModel
    {
        /// <summary>
        /// Registered under the name "IsSubClipExpanded", which the CLR wrapper below reads and
        /// writes. It defaults to false (collapsed), and each change runs OnSubClipExpandedChanged.
        /// </summary>
        public static readonly DependencyProperty IsExpandedSubClipProperty = DependencyProperty.Register(
            "IsSubClipExpanded", typeof(Boolean), typeof(AVFileViewModel),
            new UIPropertyMetadata(false, new PropertyChangedCallback(OnSubClipExpandedChanged)));

        protected ICommand _duplicateCommand = null;
        /// <summary>
        /// View model for the model's InnerClip. It is null when the file has none, and the
        /// overrides that read it then fall back to the base values.
        /// </summary>
        protected SubClipViewModel _innerClipVM = null;

        /// <summary>
        /// Children are filled before the Children handler is attached, so building the initial
        /// list raises no HasSubClips notices.
        /// </summary>
        public AVFileViewModel(AVFile asset, TreeViewItemViewModel parent) : base(asset, parent)
        {
            foreach (SubClip clip in asset.ReadOnlySubClips)
            {
                AssetViewModel savm = new SubClipViewModel(clip, this);
                Children.Add(savm);
            }
            // Later adds and removes in the model reach AVFileViewModel_CollectionChanged. This
            // subscription is removed in Dispose.
            asset.ReadOnlySubClips.CollectionChanged += new NotifyCollectionChangedEventHandler(AVFileViewModel_CollectionChanged);
            Children.CollectionChanged += new NotifyCollectionChangedEventHandler(children_CollectionChanged);

            if (asset.InnerClip != null)
            {
                _innerClipVM = new SubClipViewModel(asset.InnerClip, this);
                _innerClipVM.PropertyChanged += new PropertyChangedEventHandler(InnerClip_PropertyChanged);
            }
        }

        #region Properties
        public override String Duration
        {
            get 
            {
                if (_innerClipVM!=null)
                {
                    return _innerClipVM.Duration;
                }
                return base.Duration;
            }
        }


      public override Int64 LongDuration
      {
        get 
        {
          // Reads the inner clip directly, and falls back to the base like the other overrides
          // when it is null.
          if (_innerClipVM != null)
          {
            return ((SubClip) _innerClipVM.Model).Duration;
          }
          return base.LongDuration;
        }
      }

      public override FrameSource ThumbnailSource
        {
            get 
            {
                if (_innerClipVM != null)
                    return _innerClipVM.ThumbnailSource;
                return base.ThumbnailSource;
            }
        }

        /// <summary>
        /// Dragging the file drags its inner clip's view model instead when there is one.
        /// </summary>
        internal override AssetViewModel DragSource
        {
            get
            {
                if (_innerClipVM != null)
                {
                    return _innerClipVM;
                }
                return base.DragSource;
            }
        }

        public override Int64 Start
        {
            get 
            {
                if (_innerClipVM != null)
                {
                    return _innerClipVM.Start;
                }
                return base.Start;
            }
        }

        public override Int64 Stop
        {
            get 
            {
                if (_innerClipVM != null)
                {
                    return _innerClipVM.Stop;
                }
                return base.Stop;
            }
        }

        /// <summary>
        /// Bindings see updates because children_CollectionChanged raises a change notice for this
        /// name on every change to Children.
        /// </summary>
        public override Boolean HasSubClips
        {
            get { return Children.Count > 0; }
        }

        /// <summary>
        /// Read by DuplicateCommand.CanExecuteExternal. It needs exactly one selected item and an
        /// existing source file.
        /// </summary>
        protected virtual Boolean IsDuplicateEnabled
        {
            get { return IsSingleItemSelected && IsSourceFileExist; }
        }
        #endregion
        /// <summary>
        /// Callers get the inner clip rather than the file when the model has one. This reads the
        /// model directly, not _innerClipVM.
        /// </summary>
        public override Asset Asset
        {
          get
          {
            Asset asset = (_model as AVFile).InnerClip;
            if (asset == null)
            {
              asset = base.Asset;
            }
            return asset;
          }
        }

        public Boolean IsSubClipExpanded
        {
            get { return (Boolean)GetValue(IsExpandedSubClipProperty); }
            set { SetValue(IsExpandedSubClipProperty, value); }
        }

        #region Methods
        /// <summary>
        /// Mirrors the model's sub-clip list into Children by index, so both lists must keep the
        /// same order and length. For example, a sub-clip inserted at model index 2 gets its view
        /// model at Children[2].
        /// </summary>
        private void AVFileViewModel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first entry of NewItems is wrapped, so this relies on the model
                    // adding one sub-clip per notice.
                    if (e.NewItems.Count > 0)
                    {
                        SubClip subClip = e.NewItems[0] as SubClip;
                        if (subClip != null)
                        {
                            SubClipViewModel savm = new SubClipViewModel(subClip, this);
                            Children.Insert(e.NewStartingIndex, savm);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // The child is disposed before it is removed. An index past the end of
                    // Children is skipped rather than throwing.
                    if (e.OldItems.Count > 0 && e.OldStartingIndex < Children.Count)
                    {
                        Children[e.OldStartingIndex].Dispose();
                        Children.RemoveAt(e.OldStartingIndex);
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Runs from the end so that each RemoveAt leaves the indices still to be
                    // visited unchanged.
                    for (int i = Children.Count - 1; i >= 0; i--)
                    {
                        Children[i].Dispose();
                        Children.RemoveAt(i);
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    throw new NotSupportedException("AVFileViewModel DOES NOT support Move and Replace operation.");
                default:
                    break;
            }
        }

        private void children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("HasSubClips");
        }

        /// <summary>
        /// Duration and ThumbnailSource are re-raised under the same names, plus PreviewThumbnail,
        /// because this object's getters return the inner clip's values. A Duration change also
        /// makes the containing group regroup in MassChange mode, since grouping can depend on
        /// duration.
        /// </summary>
        protected virtual void InnerClip_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Duration") || e.PropertyName.Equals("ThumbnailSource"))
            {
                OnPropertyChanged(e.PropertyName);
                OnPropertyChanged("PreviewThumbnail");
            }

            if (e.PropertyName.Equals("Duration") && ContainerGroup != null)
            {
                ContainerGroup.UpdateGroupAccordingGroupProperty(GroupMode.MassChange);
            }
        }

        /// <summary>
        /// A null argument is ignored. The model's removal raises a collection change that disposes
        /// and removes the matching child, and the undo unit covers it.
        /// </summary>
        public void RemoveSubClip(SubClip subClip)
        {
            if (subClip != null)
            {
                History.Start("UndoUnit_RemoveSubClip");
                (_model as AVFile).RemoveSubClip(subClip);
                History.Commit();
            }
        }
        #endregion

        /// <summary>
        /// The new sub-clip spans the whole file (0 to the model's Duration), or the inner clip's
        /// range when there is one. For example, an inner clip at 100..500 gives AddSubClip(100,
        /// 500). The new child then appears through AVFileViewModel_CollectionChanged.
        /// </summary>
        private void Duplicate()
        {
            History.Start("UndoUnit_Duplicate");
            Int64 start = 0;
            Int64 stop = (_model as AVFile).Duration;
            if (_innerClipVM != null)
            {
                start = _innerClipVM.Start;
                stop = _innerClipVM.Stop;
            }
            (_model as AVFile).AddSubClip(start, stop);
            History.Commit();
        }

        /// <summary>
        /// Collapsing hides every child and takes selected ones out of their group's selection, so
        /// hidden clips do not stay selected. Expanding only makes them visible again and restores
        /// no selection. The foreach casts each child, so every child must be a SubClipViewModel.
        /// </summary>
        private static void OnSubClipExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Boolean newVal = (Boolean)e.NewValue;
            AVFileViewModel avm = d as AVFileViewModel;

            if (avm == null)
                return;

            if (newVal == false)
            {
                foreach (SubClipViewModel svm in avm.Children)
                {
                    svm.IsVisible = false;
                    // CAGL-10126 Shot video: when close subclip area, the videos in this file are still displayed as selected in shared media area
                    if (svm.IsSelected && svm.ContainerGroup != null)
                    {
                        svm.ContainerGroup.RemoveSelectedItem(svm);
                    }
                }
            }
            else
            {
                foreach (SubClipViewModel svm in avm.Children)
                {
                    svm.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// The base handler runs first. A change of IsSourceFileExist is then passed to each
        /// sub-clip child so it can update its own state.
        /// </summary>
        protected override void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Model_PropertyChanged(sender, e);
            if (string.Equals(e.PropertyName, "IsSourceFileExist"))
            {
                foreach (TreeViewItemViewModel tvim in this.Children)
                {
                    SubClipViewModel subClip = tvim as SubClipViewModel;
                    if (subClip != null)
                    {
                        subClip.OnSourceFileChanged();
                    }
                }
            }
        }
        #region Commands
        /// <summary>
        /// Created on first read and cached, so every binding shares one instance. The true
        /// argument is passed to the base command as isBind2Enable.
        /// </summary>
        public override ICommand IDuplicateCommand
        {
            get { if (_duplicateCommand == null) { _duplicateCommand = new DuplicateCommand(this, true); } return _duplicateCommand; }
        }
        #endregion

        #region Command Help
        class DuplicateCommand : ViewModelCommandBase<AVFileViewModel>
        {
            public DuplicateCommand(AVFileViewModel viewModel, Boolean isBind2Enable)
                : base(viewModel, isBind2Enable) { }

            public override bool CanExecuteExternal(object parameter)
            {
                return viewModel.IsDuplicateEnabled;
            }

            /// <summary>
            /// In easy mode the view model always duplicates. Otherwise it duplicates only when the
            /// licence limitation value for duplicate tracks is above 0, and does nothing silently
            /// when it is not.
            /// </summary>
            public override void Execute(object parameter)
            {
                if (EditingViewSolution.EditViewModel.IsEasyModeView)
                {
                    viewModel.Duplicate();
                    return;
                }
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.NVC_DISPLAY_DUPLICATE_TRACK, false, true) > 0)
                {
                    viewModel.Duplicate();
                }
            }
        }
        #endregion

        /// <summary>
        /// The Children handler is detached before the children are disposed. Removing a handler
        /// with a new delegate works because delegates compare equal by target and method.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                if (Children != null)
                {
                    Children.CollectionChanged -= new NotifyCollectionChangedEventHandler(children_CollectionChanged);
                    foreach (AssetViewModel avm in Children)
                    {
                        if (avm != null)
                        {
                            avm.Dispose();
                        }
                    }
                }

                AVFile avModel = _model as AVFile;
                if (avModel != null)
                {
                    avModel.ReadOnlySubClips.CollectionChanged -= new NotifyCollectionChangedEventHandler(AVFileViewModel_CollectionChanged);
                }

                if (_innerClipVM != null)
                {
                    _innerClipVM.PropertyChanged -= new PropertyChangedEventHandler(InnerClip_PropertyChanged);
                    _innerClipVM.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
