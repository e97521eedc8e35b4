/*
 * Wraps a FileAsset model for the asset palette. It exposes the file's metadata, label and
 * thumbnail to bindings and offers commands to remove, relabel, pretrim, relink, open in Explorer
 * and pass the selected files to PhotoSnapItems. Several actions, including double-click, return
 * early outside easy mode when the MaxProjectCount license limitation value is zero or below.
 * Pretrim shows a dialog; while that call runs, this view model listens to PreTrimActionEvent and
 * turns each action into an undoable History transaction on the model. Changes to the model's file
 * existence or reference count are re-published as asset events, thumbnail notifications, subclip
 * updates and group re-filtering.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Input;
using System.Diagnostics;
using SelleVan.AssetsManager;
using SelleVan.Common;
using System.Windows.Forms;
using SelleVan.Preview.Interface;
using SelleVan.Assets.Interface;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The constructor accepts only a FileAsset, and the many "as FileAsset" casts on _model rely
    /// on it keeping that type.
    /// </summary>
    public class FileAssetViewModel : MediaAssetViewModel, ILabelable, IAssetPreviewer
    {
        #region Virtual Property
        /// <summary>
        /// Formats the model's raw Duration through AssetPaletteHelper; LongDuration below returns
        /// the same value unformatted.
        /// </summary>
        public virtual string Duration
        {
            get { return AssetPaletteHelper.ConvertDurationToString((this._model as FileAsset).Duration); }
        }
        public virtual long LongDuration
        {
            get { return (this._model as FileAsset).Duration; }
        }

        public bool IsSampleFile
        {
            get { return false; }
        }

        #endregion Virtual Property

        #region Base Property

        public string FullName
        {
            get
            {
                return (this._model as FileAsset).FullName;
            }
            set
            {
                (this._model as FileAsset).FullName = value;
            }
        }

        public long Size
        {
            get { return (this._model as FileAsset).Size; }
        }

        public DateTime CreationTime
        {
            get { return (this._model as FileAsset).CreationTime; }
        }

        public DateTime LastWriteTime
        {
            get { return (this._model as FileAsset).LastWriteTime; }
        }

        public DateTime ImportTime
        {
            get { return (this._model as FileAsset).ImportTime; }
        }

        /// <summary>
        /// Pretrim is offered only while the source file exists. Properties are offered only when
        /// exactly one item is selected.
        /// </summary>
        protected virtual bool IsPretrimEnabled
        {
            get { return IsSourceFileExist; }
        }

        protected virtual bool IsPropertyEnabled
        {
            get { return IsSingleItemSelected; }
        }

        public virtual bool IsChangeLabelEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Renaming is refused while the source file is missing; otherwise the base class rules
        /// decide.
        /// </summary>
        protected override bool IsRenameEnabled
        {
            get
            {
                if (!IsSourceFileExist)
                {
                    return false;
                }
                return base.IsRenameEnabled;
            }
        }

        public override bool IsReadonly
        {
            get
            {
                return IsSampleFile;
            }
        }

        /// <summary>
        /// While the source file is missing, the default thumbnail is returned instead of the base
        /// one.
        /// </summary>
        public override FrameSource ThumbnailSource
        {
            get
            {
                if (!IsSourceFileExist)
                {
                    return DefaultThumbnail;
                }

                return base.ThumbnailSource;
            }
        }

        #endregion Base Property

        /// <summary>
        /// Like most commands here, a new instance is created on each read; the true argument is
        /// passed to ViewModelCommandBase.
        /// </summary>
        public override ICommand RemoveSelfCommand
        {
            get { return new FileAssetRemoveSelfCommand(this, true); }
         }

        public ICommand IChangeLabelCommand
        {
            get { return new ChangeLabelCommand(this, true); }
        }
        
        public ICommand IPretrimCommand
        {
            get { return new PretrimCommand(this, true); }
        }

        /// <summary>
        /// Unlike the other commands, this one is created lazily once and then reused.
        /// </summary>
        protected ICommand _openWithPSNCommand;
        public ICommand IOpenWithPSN
        {
            get
            {
                if (this._openWithPSNCommand == null)
                {
                    this._openWithPSNCommand = new OpenWithPSNCommand(this, true);
                }

                return this._openWithPSNCommand;
            }
        }

        private class OpenWithPSNCommand : ViewModelCommandBase<FileAssetViewModel>
        {
            public OpenWithPSNCommand(FileAssetViewModel viewModel, bool isBind2Enable)
                : base(viewModel, isBind2Enable)
            {
            }
            public override bool CanExecuteExternal(object parameter)
            {
                return true;
            }
            /// <summary>
            /// Acts on the whole selection among the parent's children, not just this item. It
            /// collects FullName for each selected FileAssetViewModel and skips selected items of
            /// other asset types. For example, three selected files plus one selected non-file item
            /// give a list of three. Nothing is sent when the list is empty.
            /// </summary>
            public override void Execute(object parameter)
            {
                List<string> ItemFull = new List<string>();
                foreach (var child in base.viewModel.Parent.Children)
                {
                    AssetViewModel item = child as AssetViewModel;
                    if (item != null)
                    {
                        if (item.IsSelected == true)
                        {
                            FileAssetViewModel filedItem = child as FileAssetViewModel;
                            if (filedItem != null)
                            {
                                ItemFull.Add(filedItem.FullName);
                            }
                        }
                    }
                }

                if (ItemFull.Count > 0)
                {
                    EditingViewSolution.EditViewModel.PhotoSnapItems(ItemFull);
                }
            }
        }

        public ICommand IPropertyCommand
        {
            get { return new PropertyCommand(this, true); }
        }

        public ICommand IMouseDoubleClickCommand
        {
            get { return new DelegateCommand<object>(OnMouseDoubleClicked); }
        }
        
        public ICommand IRelinkCommand
        {
            get { return new DelegateCommand<object>(OnRelinkSourceFile); }
        }

        public ICommand IOpenWithExplorer
        {
            get { return new DelegateCommand<object>(OnOpenWithExplorer); }
        }

        private class FileAssetRemoveSelfCommand : ViewModelCommandBase<FileAssetViewModel>
        {
            public FileAssetRemoveSelfCommand(FileAssetViewModel viewModel, bool isBind2Enable)
                : base(viewModel, isBind2Enable)
            {
            }

            public override void Execute(object parameter)
            {
                // Outside easy mode, removal does nothing when the limitation value is zero or
                // below.
                if (!EditingViewSolution.EditViewModel.IsEasyModeView && LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.MaxProjectCount, false, true) <= 0)
                {
                    return;
                }
                viewModel.RemoveSelf();
            }
        }

        private class ChangeLabelCommand : ViewModelCommandBase<FileAssetViewModel>
        {
            public ChangeLabelCommand(FileAssetViewModel viewModel, bool isBind2Enable)
                : base(viewModel, isBind2Enable)
            {
            }

            public override bool CanExecuteExternal(object parameter)
            {
                return viewModel.IsChangeLabelEnabled;
            }

            /// <summary>
            /// Uses the same license gate as removal. The parameter must be a Brush; any other
            /// value is ignored.
            /// </summary>
            public override void Execute(object parameter)
            {
                if (!EditingViewSolution.EditViewModel.IsEasyModeView && LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.MaxProjectCount, false, true) <= 0)
                {
                    return;
                }
                var brush = parameter as Brush;
                if (null != brush)
                {
                    viewModel.ChangeLabel(brush);
                }
            }
        }

        private class PretrimCommand : ViewModelCommandBase<FileAssetViewModel>
        {
            public PretrimCommand(FileAssetViewModel viewModel, bool isBind2Enable)
                : base(viewModel, isBind2Enable)
            {
            }

            public override bool CanExecuteExternal(object parameter)
            {
                return viewModel.IsPretrimEnabled;
            }

            public override void Execute(object parameter)
            {
                if (!EditingViewSolution.EditViewModel.IsEasyModeView && LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.MaxProjectCount, false, true) <= 0)
                {
                    return;
                }
                
                viewModel.PreTrim();
            }
        }

        private class PropertyCommand : ViewModelCommandBase<FileAssetViewModel>
        {
            public PropertyCommand(FileAssetViewModel viewModel, bool isBind2Enable)
                : base(viewModel, isBind2Enable)
            {
            }

            public override bool CanExecuteExternal(object parameter)
            {
                return viewModel.IsPropertyEnabled;
            }

            public override void Execute(object parameter)
            {
                
            }
        }

        public FileAssetViewModel(FileAsset asset, TreeViewItemViewModel parent)
            : base(asset, parent)
        {
        }

        #region Public Method
        /// <summary>
        /// A missing source file opens the missing-file dialog. An existing file opens pretrim only
        /// when CanUse is true; otherwise the double-click does nothing.
        /// </summary>
        protected virtual void OnMouseDoubleClicked(object sender)
        {
            if (!EditingViewSolution.EditViewModel.IsEasyModeView && LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.MaxProjectCount, false, true) <= 0)
            {
                return;
            }
            
            if (!IsSourceFileExist)
            {
                HandleFileMissed();
            }
            else if (CanUse)
            {
                PreTrim();
            }
        }
        #endregion Public Method

        #region Private Method
        /// <summary>
        /// The handler is subscribed only for the duration of the ShowPreTrimDlg call, so only
        /// events published during that call reach this view model. ThreadOption.PublisherThread
        /// runs the handler on whichever thread publishes.
        /// </summary>
        private void PreTrim()
        {
            EditingSolution.GetEvent<PreTrimActionEvent>().Subscribe(HandlePreTrimActionEvent, ThreadOption.PublisherThread, true);
            PreTrimHelper.ShowPreTrimDlg(this._model.AssetID, false);
            EditingSolution.GetEvent<PreTrimActionEvent>().Unsubscribe(HandlePreTrimActionEvent);
        }

        /// <summary>
        /// Maps the three alias actions first so the switch handles only three cases; any other
        /// action falls through untouched. Parameter1 and Parameter2 must hold boxed long values,
        /// because the (long) unboxing casts throw on any other type.
        /// </summary>
        private void HandlePreTrimActionEvent(PreTrimActionEventArgs arg)
        {
            PreTrimAction action = arg.PreTrimAction;
            // The trim dialog and PreTrimHelper publish their results under these names.
            if (action == PreTrimAction.MakeSubClip)
            {
                action = PreTrimAction.DoPreTrim;
            }
            else if (action == PreTrimAction.UpdateAssetMarkInOut)
            {
                action = PreTrimAction.ChangeInOut;
            }
            else if (action == PreTrimAction.UpdateDuration)
            {
                action = PreTrimAction.ChangeImageLength;
            }

            switch (action)
            {
                #region Do PreTrim
                case PreTrimAction.DoPreTrim:
                    // Applies only when the model is an AVFile; for other file assets the subclip
                    // request is ignored.
                    long start = (long)arg.Parameter1;
                    long stop = (long)arg.Parameter2;
                    var item = this._model as AVFile;
                    if (null != item)
                    {
                        History.Start("Add the SubClip");
                        item.AddSubClip(start, stop);
                        History.Commit();
                    }
                    break;
                #endregion
                #region Change Image Length
                case PreTrimAction.ChangeImageLength:
                    var imageItem = this._model as FileAsset;
                    if (null != imageItem)
                    {
                        History.Start("Change the Image length");
                        // Applies to any FileAsset, since Duration lives on the base file type.
                        imageItem.Duration = (long)arg.Parameter1;
                        History.Commit();
                    }
                    break;
                #endregion
                #region Change AVFile InOut
                case PreTrimAction.ChangeInOut:
                    var avItem = this._model as AVFile;
                    if (null != avItem)
                    {
                        History.Start("Change the MarkIn and MarkOut");
                        // MarkIn and MarkOut are set inside one transaction, so a single undo
                        // restores both.
                        avItem.InnerClip.MarkIn = (long)arg.Parameter1;
                        avItem.InnerClip.MarkOut = (long)arg.Parameter2;
                        History.Commit();
                    }
                    break;
                #endregion
            }
        }
        private void RemoveSelf()
        {
            // Removal happens only when the parent is an EditableGroupViewModel; under any other
            // parent the call does nothing.
            EditableGroupViewModel parent = this.Parent as EditableGroupViewModel;
            if (null != parent)
            {
                parent.RemoveAsset(this._model);
            }
        }

        private void OnOpenWithExplorer(object sender)
        {
            string fullName = FullName;
            if (!System.IO.File.Exists(fullName))
            {
                return;
            }
            // Quoting the path keeps names with spaces intact; the /select switch opens Explorer
            // with the file highlighted. A path that does not exist returns early above, so
            // Explorer is not started.
            string arguments = string.Format("/select, \"{0}\"", fullName);
            Process.Start("explorer.exe", arguments);
        }
        #endregion Private Method

        protected override void ContextMenu_Opened(object sender, System.Windows.RoutedEventArgs e)
        {
            base.ContextMenu_Opened(sender, e);
            // Refreshes SelectedLabel each time the menu opens, because the group's selection may
            // have changed since the last open.
            UpdateSelectedLabel();
        }

        protected override void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.Model_PropertyChanged(sender, e);
            // When the file goes missing, an AssetDelete event naming only this asset in the
            // current library is published; when it returns, an AssetChanged event is published.
            // Both thumbnail properties are then refreshed, because ThumbnailSource depends on
            // file existence.
            if (string.Equals(e.PropertyName, "IsSourceFileExist"))
            {
                if (!IsSourceFileExist)
                {
                    var item = new List<AssetId>();
                    item.Add(this._model.AssetID);
                    EditingSolution.GetEvent<AssetDeleteEvent>().Publish(new AssetDeleteEventArgs(AssetDeleteActions.AssetDelete, EditingViewSolution.Current.Library.ID, item));
                }
                else
                {
                    var asset = this._model.AssetID.MediaAsset;
                    EditingSolution.GetEvent<AssetChangedEvent>().Publish(new AssetChangedEventArgs(EditingViewSolution.Current.Library.ID, null, asset));
                }
                OnPropertyChanged("ThumbnailSource");
                OnPropertyChanged("PreviewThumbnail");
                
            }
            else if (string.Equals(e.PropertyName, "ReferenceCount"))
            {
                // Subclip children are notified first, then the group re-applies its name and type
                // filters, since reference counts can change how items are grouped.
                foreach(var child in base.Children)
                {
                    var subclipModel = child as SubClipViewModel;
                    if(null != subclipModel)
                    {
                        subclipModel.OnReferenceCountChanged();
                    }
                }
                if (null != ContainerGroup)
                {
                    ContainerGroup.UpdateGroupAccordingFilterProperty(FilterMode.NameFilter);
                    ContainerGroup.UpdateGroupAccordingFilterProperty(FilterMode.TypeFilter);
                }
            }
        }

        protected override void OnThumbnailChanged()
        {
            base.OnThumbnailChanged();
            // PreviewThumbnail just returns ThumbnailSource, so it must be notified alongside it.
            OnPropertyChanged("PreviewThumbnail");
        }

        private void FileBrowser_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var dlg = sender as System.Windows.Forms.OpenFileDialog;
            if (null == dlg)
            {
                return;
            }
            // Setting Cancel keeps the open dialog on screen, so the user cannot confirm a file
            // that fails IsFileIdentical.
            if (!IsFileIdentical(dlg.FileName))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Because FileOk cancels mismatches, ShowDialog returns OK only for a single file that
        /// passed IsFileIdentical; only then is the model relinked.
        /// </summary>
        protected virtual void OnRelinkSourceFile(object sender)
        {
            var dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Multiselect = false;
            dlg.Filter = EditingUI.Properties.Resources.EditPageFileBrowserFilter;
            dlg.FileOk += FileBrowser_FileOk;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                (this._model as FileAsset).ReLinkSourceFile(dlg.FileName);
            }
        }

        /// <summary>
        /// Compares the stored Size with the chosen file's length. For example, 1048576 against
        /// 1048576 gives true. A missing or invalid path makes FileInfo throw, and the catch turns
        /// that into false.
        /// </summary>
        private bool IsFileIdentical(string fullPath)
        {
            try
            {
                System.IO.FileInfo info = new System.IO.FileInfo(this.FullName);
                System.IO.FileInfo info2 = new System.IO.FileInfo(fullPath);
                return this.Size == info2.Length;
            }
            catch
            {
            }
            return false;
        }

        internal virtual void HandleFileMissed()
        {
            // The dialog is bound to this view model, so its bindings and commands run against
            // this asset.
            FileMissDialog dlg = new FileMissDialog()
            {
                DataContext = this
            };
            dlg.ShowDialog();
        }

        #region Label

        /// <summary>
        /// Sample files expose no label and ignore writes. Otherwise the model's Label2 value is
        /// converted to and from a Brush through AssetPaletteHelper.
        /// </summary>
        public Brush Label2
        {
            get
            {
                if (IsSampleFile)
                    return null; 

                return AssetPaletteHelper.ConvertLabelToBrush((this._model as FileAsset).Label2);
            }
            set
            {
                if (!IsSampleFile)
                    (this._model as FileAsset).Label2 = AssetPaletteHelper.ConvertBrushToLabel(value);
            }
        }

        public void ChangeLabel(Brush brush)
        {
            // The label is applied through ContainerGroup inside one undo unit.
            // PostChangeLabelProperty is passed to History.Start so that regrouping by label runs
            // through History. An open context menu is then closed.
            History.Start("UndoUnit_ChangeLabel", PostChangeLabelProperty);
            ContainerGroup.SetLabels(brush);
            History.Commit();
            if (null != this.View && null != this.View.ContextMenu && this.View.ContextMenu.IsOpen)
            {
                this.View.ContextMenu.IsOpen = false;
            }
        }

        private void PostChangeLabelProperty()
        {
            if (null != ContainerGroup)
            {
                ContainerGroup.UpdateGroupAccordingGroupProperty(GroupMode.AllLabel);
            }            
        }

        public Brush SelectedLabel
        {
            get
            {
                // Reads the label from the container group rather than from this model, so it
                // reflects the group's current state.
                return ContainerGroup.GetSelectedLabel();
            }
        }

        public void UpdateSelectedLabel()
        {
            OnPropertyChanged("SelectedLabel");
        }
        #endregion Label

        /// <summary>
        /// Calls the model's OnFileChanged before reading the flag. That refresh runs on every
        /// read, including reads from IsPretrimEnabled, IsRenameEnabled, ThumbnailSource and the
        /// double-click handler.
        /// </summary>
        public bool IsSourceFileExist
        {
            get
            {
                (this._model as FileAsset).OnFileChanged();
                return (this._model as FileAsset).IsSourceFileExist;
            }
        }

        public virtual string FormatDescription
        {
            get { return string.Empty; }
        }
        
        public int ReferenceCount
        {
            get
            {
                return this._model.ReferenceCount;
            }
        }

        public MediaTypes MediaType
        {
            get { return this.Type; }
        }

        public FrameSource PreviewThumbnail
        {
            get { return this.ThumbnailSource; }
        }

        /// <summary>
        /// The preview range defaults to the whole file, from 0 to the model's Duration; subclasses
        /// may narrow it by overriding Start and Stop.
        /// </summary>
        public virtual long Start
        {
            get { return 0; }
        }

        public virtual long Stop
        {
            get { return (this._model as FileAsset).Duration; }
        }

        public virtual Asset Asset
        {
            get { return this._model; }
        }

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion Dispose
    }
}
