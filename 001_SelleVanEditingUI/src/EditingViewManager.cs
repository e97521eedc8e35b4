/*
 * Drives loading and teardown of the editing screen. StartMovieLoad marks a load as running, opens
 * a modal progress dialog from a separate thread through the application dispatcher, and starts
 * the asynchronous loader. OnMovieLoaded, subscribed in the constructor, closes that dialog and
 * then reports failed AVCHD files, starts audio parsing, imports any pending AVCHD disc, adds
 * capture and content files to the library and finally replays files dropped before loading. The
 * progress dialog fields, the AVCHD type and disk id, and the pre-added file list are shared state
 * that setters fill before a load and OnMovieLoaded consumes and resets. LoadEditingView and
 * UnloadEditingView attach and detach the Edit view and its view model.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Ellemex.License;
using SelleVan.Assets;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using static SelleVan.Common.AMCMethods;
using SelleVan.Editing;
using SelleVan.Editing.Interface;
using SelleVan.NVResources;

using SelleVan.Utilities;
using SelleVan.Utilities.UndoRedo;
using Strings = SelleVan.NVResources.Strings;

namespace SelleVan.EditingUI
{
    public class EditingViewManager
    {
        /// <summary>
        /// Created by ShowProgressDialog and reset to null by CloseProgressDialog;
        /// CheckProgressDialogFinished treats null as finished.
        /// </summary>
        private ProgressDlg _progressDialog;
        private ProgressEventViewModel<int> _progressViewModel;

        /// <summary>
        /// Set by StartMovieLoad and cleared by OnMovieLoaded; a second StartMovieLoad while it is
        /// set does nothing.
        /// </summary>
        private bool _isInloading;
        private Edit _editUI;
        private EditViewModel _editViewModel;
        public EditViewModel EditViewModel
        {
            get { return _editViewModel; }
            set { _editViewModel = value; }
        }


        // AVCHD
        private int iAVCHDType = -1;
        /// <summary>
        /// Both AVCHD values use -1 for none; SetAVCHDType fills them before a load, and
        /// OnMovieLoaded passes them to ImportAVCHD and then resets them.
        /// </summary>
        private int iAVCHDDiskId = -1;

        /// <summary>
        /// Hooks the three editing events this manager reacts to; the load-finished event is what
        /// ends a load started by StartMovieLoad.
        /// </summary>
        public EditingViewManager()
        {
            EditingSolution.GetEvent<EditingStatusChangedEvent>().Subscribe(OnEditingStatusChanged);
            EditingSolution.GetEvent<UndoRedoChangedEvent>().Subscribe(OnUndoRedoChanged);
            EditingSolution.GetEvent<EditingLoadedEvent>().Subscribe(OnMovieLoaded);
        }
        private void OnEditingStatusChanged(EditingStatusChangedEventArgs args)
        {
            // The Loading-to-Ready transition is ignored; when the status becomes Unload, an open
            // expand panel of the edit view model is closed.
            if (args.OldStatus != EditingStatus.Loading || args.NewStatus != EditingStatus.Ready)
            {

                if (args.NewStatus == EditingStatus.Unload)
                {
                    if (EditingViewSolution.EditViewModel != null && EditingViewSolution.EditViewModel.IsExpandVisible)
                    {
                        EditingViewSolution.EditViewModel.CloseEditExpand();
                    }
                }
            }
        }

        public void OnUndoRedoChanged(EventArgs args)
        {
            // Undo/redo notifications arriving while the editor is unloaded are ignored.
            if (EditingSolution.CurrentStatus == EditingStatus.Unload) return;

            ExpressFunc.OnEditingUndoChanged();
        }

        private void OnMovieLoaded(EditingLoadedEventArgs args)
        {
            // Flags are cleared first, so a new StartMovieLoad is accepted even if a later step
            // here throws.
            _isInloading = false;
            EditingSolution.IsLoadingMovie = false;

            // On a clean load with no audio to parse, the dialog is closed through the dispatcher
            // at Input priority and the main window is activated. In every other case it is closed
            // directly; a pending-audio load closes it again below, which then only resets the
            // already-null fields.
            if (args.Error == LoadError.NoError && EditingSolution.NeedParseAudios.Count == 0)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Input,
                                                      new Action(() =>
                                                      {
                                                          //close loading window
                                                          CloseProgressDialog();
                                                          Application.Current.MainWindow.Activate();
                                                      }));
            }
            else
            {
                //close loading window
                CloseProgressDialog();
            }

            // For a partially loaded AVCHD disc, each failed file is listed as an invalid-file
            // error in a modal dialog owned by the main window; the rest of this method waits
            // until that dialog is closed.
            if (args.Error == LoadError.PartialLoadedAVCHD && args.FailedFiles != null && args.FailedFiles.Count > 0)
            {
                List<ErrorInfo> errorInfos = new List<ErrorInfo>();
                foreach (var file in args.FailedFiles)
                {
                    ErrorInfo errorInfo = new ErrorInfo(file, null, AssetAddErrCode.FileInvalid);
                    errorInfos.Add(errorInfo);
                }

                FailedMessagesDlg dlg = new FailedMessagesDlg()
                {
                    TitleName = Strings.GetString("idsDlgCaptionImportFailed"),
                    SubTitle = Strings.GetString("idsFailedToImport"),
                    ListErrorInfo = errorInfos,
                    Owner = Application.Current.MainWindow,
                };
                dlg.ShowDialog();
            }
            // Each audio needing parsing is handed to AudioStreamParser with a callback that calls
            // UndoWithoutRedo on the current history.
            if (args.Error == LoadError.NoError && EditingSolution.NeedParseAudios.Count > 0)
            {
                CloseProgressDialog();

                foreach (var item in EditingSolution.NeedParseAudios)
                {
                    AudioStreamParser.Instance.RunAsync(item.Key, item.Value,
                        () =>
                        {
                            EditingViewSolution.Current.History.UndoWithoutRedo();
                        });
                }
            }
            ExpressFunc.OnEditingUndoChanged();

            // The pending-audio list is emptied so the next load starts with none; the AVCHD
            // values are used once and then reset to -1.
            EditingSolution.NeedParseAudios.Clear();
            // AVCHD after import
            SingletonObject<EditingMethods>.Instance.ImportAVCHD(iAVCHDType, iAVCHDDiskId);
            ClearAVCHDType();

            // Outside easy mode, when the MaxPictureImageQuality limitation is zero or less,
            // pending dropped files are discarded and the method returns, skipping library
            // imports, the timeline's AfterMovieLoaded and the zoom-bar update.
            if(!EditingViewSolution.EditViewModel.IsEasyModeView && LicenseHelper.GetLimitationValue(LicenseLimitationId.MaxPictureImageQuality, false, true)<=0)
            {
                if (_preAddedFilesArgs != null)
                {
                    _preAddedFilesArgs = null;
                }
                return;
            }

            // Capture files and content-page files are added to the library asynchronously;
            // content-page paths are registered with FilePathManager before being added.
            var captureFiles = ExpressFunc.GetCaptureFiles();

            if(captureFiles.Count>0)
            {
                EditingViewSolution.Current.Library.AddMediaAssetAsync(captureFiles, true);
            }

            var resourceFiles = ExpressFunc.GetContentPageFiles();

            if (resourceFiles.Count > 0)
            {
                AssetsManager.FilePathManager.Instance.AddPaths(resourceFiles);
                EditingViewSolution.Current.Library.AddMediaAssetAsync(resourceFiles, true);
            }

            // Easy mode takes the movie from EditingViewSolution.Current and other modes take it
            // from CurrenLink; AfterMovieLoaded runs only when that movie is a Timeline.
            Timeline tmpTimeline =EditingViewSolution.EditViewModel.IsEasyModeView ? EditingViewSolution.Current.Movie as Timeline : EditingViewSolution.CurrenLink.Movie as Timeline;
            if (tmpTimeline != null) { tmpTimeline.AfterMovieLoaded(); }

            // Queued with BeginInvoke so it runs after the current dispatcher work. Dropped files
            // are replayed through the drag-drop handler for the current view and movie mode and
            // then cleared so they are applied once, and the zoom bar is refreshed.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                    if (_preAddedFilesArgs != null)
                    {
                     DragDropFactory.CreateExplorerDragDrop(this.EditViewModel.CurrentViewMode, EditingViewSolution.CurrentMovieMode).OnDrop(_preAddedFilesArgs);
                        _preAddedFilesArgs = null;
                    }
                TimelineViewModel timelineViewModel =  EditingViewSolution.EditViewModel.CurrentTimeline;
                if (timelineViewModel != null)
                {
                    timelineViewModel.UpdateZoomBarValue();
                }
            }));
        }

        /// <summary>
        /// Runs on the thread started by StartMovieLoad. It marshals to the UI dispatcher and opens
        /// the non-cancelable dialog only if the status has not already reached Ready; because
        /// ShowDialog blocks, this thread waits in Invoke until the dialog closes.
        /// </summary>
        private void RunProgressDialog()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    if (EditingSolution.CurrentStatus != EditingStatus.Ready)
                    {
                        ShowProgressDialog(false);
                    }
                }));
        }

        /// <summary>
        /// Ignored while a load is already running. The progress thread starts before LoadAsync so
        /// the dialog can appear while loading proceeds; LoadAsync sets loadTimelienSettingFinished
        /// through ref, and the two analytics events are sent only when it is true and the project
        /// is portrait.
        /// </summary>
        public void StartMovieLoad()
        {
            if (_isInloading == false)
            {
                _isInloading = true;
                EditingSolution.IsLoadingMovie = true;
                var loadTimelienSettingFinished = false;

                Thread progressThread = new Thread(RunProgressDialog);
                progressThread.Start();

                EditingSolution.Manager.Loader.LoadAsync(ref loadTimelienSettingFinished);
                if (loadTimelienSettingFinished && TimelineSettingHelper.IsPortraitVideoProject)
                {
                    GAnalyticsHelper.Instance.TrackEvent("Level 2", "Open Ellemex Video Vertical project", "Editing", "Home screen");
                    GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
                }
            }
        }

        /// <summary>
        /// Builds a fresh indeterminate 0-100 progress view model on every call and attaches a
        /// cancel command only when cancelling is enabled. An existing dialog is reused rather than
        /// recreated. IsFinished is reset before ShowDialog, which blocks until the dialog closes.
        /// </summary>
        public void ShowProgressDialog(bool isCancelEnabled, bool isOptimizeEnabled = false)
        {
            _progressViewModel = new ProgressEventViewModel<int>(0, 100) { IsCancelEnabled = isCancelEnabled, IsIndeterminate = true };
            if (isCancelEnabled == true)
            {
                _progressViewModel.CancelCommand = new DelegateCommand<object>(CancelCommandExecute);
            }
            if (_progressDialog == null)
            {
                _progressDialog = new ProgressDlg(null) { DataContext = _progressViewModel };
            }
            if (isOptimizeEnabled == true)
            {
                _progressDialog.ShowOptimizeUI();
            }
            _progressDialog.IsFinished = false;
            _progressDialog.ShowDialog();
        }

        /// <summary>
        /// Empty button texts fall back to the localized Yes and No. The two texts go to
        /// MessageBox.Show in yes-then-no order when reverseYesNo is set and in no-then-yes order
        /// otherwise; the method returns true only when the box reports No.
        /// </summary>
        public bool ShowDotNetMessageBox(string msgContent = "", string yesButtonContent = "", string noButtonContent = "", int neverShowAgain = 0, bool reverseYesNo = false)
        {
            System.Windows.Controls.StackPanel sp = new System.Windows.Controls.StackPanel();
            sp.Children.Add(new System.Windows.Controls.TextBlock { Text = msgContent, TextWrapping = TextWrapping.Wrap });

            if (yesButtonContent.Length == 0) yesButtonContent = Strings.GetString("EditingUI.DialogYes");
            if (noButtonContent.Length == 0) noButtonContent = Strings.GetString("EditingUI.DialogNo");
            MessageBoxResult result = reverseYesNo ? MessageBox.Show(sp, Strings.EditingUIDialogSelleVan, yesButtonContent, noButtonContent, MessageBoxImage.Warning, neverShowAgain)
                                                   : MessageBox.Show(sp, Strings.EditingUIDialogSelleVan, noButtonContent, yesButtonContent, MessageBoxImage.Warning, neverShowAgain);
            if (result == MessageBoxResult.No) return true;
            return false;
        }

        /// <summary>
        /// An empty title falls back to the application's dialog caption; the MessageBoxResult is
        /// returned as its integer value.
        /// </summary>
        public int ShowMessageBox(string msg, string title, int mbType, int iconType, MBNeverShowAgainType nerverShowType, bool addIgnore)
        {
            System.Windows.Controls.TextBlock textBlock = new System.Windows.Controls.TextBlock
            {
                Text = msg,
                TextWrapping = TextWrapping.Wrap,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left
            };

            return (int)MessageBox.Show(textBlock, title.Length == 0 ? Strings.EditingUIDialogSelleVan : title, mbType, iconType, nerverShowType, addIgnore);
        }

        public bool CheckProgressDialogFinished()
        {
            // No dialog at all counts as finished.
            return _progressDialog == null || _progressDialog.IsFinished;
        }

        /// <summary>
        /// IsFinished is set before Close so CheckProgressDialogFinished reports the dialog as
        /// done; clearing both fields makes the next ShowProgressDialog build a new dialog. With no
        /// dialog open, it only resets the fields.
        /// </summary>
        public void CloseProgressDialog()
        {
            if (_progressDialog != null)
            {
                _progressDialog.IsFinished = true;
                _progressDialog.Close();
            }
            _progressDialog = null;
            _progressViewModel = null;
        }

        private void CancelCommandExecute(object param)
        {
            // The close is routed through the application dispatcher with TryInvoke.
            Application.Current.Dispatcher.TryInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                CloseProgressDialog();
            }));
        }

        /// <summary>
        /// Creates the view model and the Edit view only when they are missing, so repeated calls
        /// keep the first view. The Edit view is built from EditingViewSolution.EditViewModel and
        /// becomes the child of the given decorator; a later call with another parent leaves it
        /// where it is.
        /// </summary>
        public void LoadEditingView(System.Windows.Controls.Decorator parent)
        {
            if (_editViewModel == null) _editViewModel = new EditViewModel();

            if (_editUI == null)
            {
                _editUI = new Edit(EditingViewSolution.EditViewModel);
                parent.Child = _editUI;
            }
        }

        /// <summary>
        /// The editing status is set to Unload before teardown, so status-checking handlers such as
        /// OnUndoRedoChanged stop acting. Focus is moved to the Edit view and then cleared, so no
        /// element inside it keeps keyboard focus once detached. Then the view is removed from its
        /// decorator, FrameSource.ClearFrames runs, and the view model is exited and disposed.
        /// </summary>
        public void UnloadEditingView()
        {
            if (_editUI != null)
            {
                EditingSolution.Manager.SetEditingStatus(EditingStatus.Unload);
                System.Windows.Input.Keyboard.Focus(_editUI);
                System.Windows.Input.Keyboard.ClearFocus();

                //clear edit UI
                System.Windows.Controls.Decorator decorator = _editUI.Parent as System.Windows.Controls.Decorator;
                if (decorator != null) decorator.Child = null;

                _editUI = null;
                FrameSource.ClearFrames();
            }

            if (_editViewModel != null)
            {
                _editViewModel.ExitUI();
                _editViewModel.Dispose();
                _editViewModel = null;
            }
        }

        /// <summary>
        /// Performs the same view-model teardown as UnloadEditingView without touching the view or
        /// the editing status; does nothing when there is no view model.
        /// </summary>
        public void ExitUI()
        {
            if (_editViewModel != null)
            {
                _editViewModel.ExitUI();
                _editViewModel.Dispose();
                _editViewModel = null;
            }
        }

        /// <summary>
        /// Recursively goes through all children of the given parent UI element and detaches them.
        /// </summary>
        /// <param name="f">Parent UI elements.</param>
        private static void ClearUI(FrameworkElement f)
        {
            // Children are cleared depth-first before the parent drops them; a null or
            // non-FrameworkElement child fails every type check, which ends the recursion.
            if (f is System.Windows.Controls.Panel)
            {
                foreach (object child in (f as System.Windows.Controls.Panel).Children)
                {
                    FrameworkElement uiChild = child as FrameworkElement;
                    ClearUI(uiChild);
                }
                (f as System.Windows.Controls.Panel).Children.Clear();
            }
            else if (f is System.Windows.Controls.ContentControl)
            {
                ClearUI((f as System.Windows.Controls.ContentControl).Content as FrameworkElement);
                (f as System.Windows.Controls.ContentControl).Content = null;
            }
            else if (f is System.Windows.Controls.Decorator)
            {
                ClearUI((f as System.Windows.Controls.Decorator).Child as FrameworkElement);
                (f as System.Windows.Controls.Decorator).Child = null;
            }
        }

        /// <summary>
        /// Stores the AVCHD disc type and disk id for OnMovieLoaded to import after the next load.
        /// </summary>
        public void SetAVCHDType(int type, int diskId)
        {
            iAVCHDType = type;
            iAVCHDDiskId = diskId;
        }

        public void ClearAVCHDType()
        {
            iAVCHDType = -1;
            iAVCHDDiskId = -1;
        }

        /// <summary>
        /// Files supplied before loading; OnMovieLoaded replays them as a drop after the load, or
        /// discards them on its early-return path.
        /// </summary>
        PreAddedFilesArgs _preAddedFilesArgs = null;
        /// <summary>
        /// Records the files and theme. When the vertical-video limitation returns 1 and every
        /// checked video and picture among the files is 9:16, it preconfigures the drop-zone
        /// timeline as a portrait 1080x1920 project.
        /// </summary>
        public void SetPreAddedFiles(string[] fileList, string themeId="")
        {
            _preAddedFilesArgs = new PreAddedFilesArgs();
            _preAddedFilesArgs.FileList = fileList;
            _preAddedFilesArgs.ThemeId = themeId;

            if (LicenseHelper.GetLimitation(LicenseLimitationId.NVV_VerticalVideo, 2) == 1 && AnalyzeIfPortraitVideo(fileList))
            {
                TimelineSetting.DropZoneTimelineSetting = new DropZoneTimelineSetting()
                {
                    IsPortraitVideoProject = true,
                    Resolution = VMDResolution.FromInt(1080, 1920),
                    AspectRatio = VMDAspectRatio.From16x9()
                };
            }
        }

        /// <summary>
        ///  Returns whether this timeline should create 9:16 vertical project.
        /// </summary>
        /// <param name="fileList"></param>
        /// <returns></returns>
        private bool AnalyzeIfPortraitVideo(string[] fileList)
        {
            // Paths whose asset lookup throws or returns null are skipped.
            List<AssetId> assetIdList = new List<AssetId>();
            foreach (var item in fileList)
            {
                AssetId tmpAssetId = null;
                try
                {
                    tmpAssetId = LibraryHelper.GetMediaAssetSwiftly(item);
                }
                catch { }

                if (tmpAssetId != null) { assetIdList.Add(tmpAssetId); }
            }

            bool isPortrait = false;

            if (assetIdList != null)
            {
                // Starts as portrait and is cleared by the first video or picture whose ratio is
                // not close to 0.5625 (9/16); assets of other types are not checked.
                isPortrait = true;
                bool atLeastOneVideo = false;

                foreach (var item in assetIdList)
                {
                    if (item.Type == AssetType.Video)
                    {
                        atLeastOneVideo = true;
                        //Use resolution for vertical video judgement instead of AspectRatio.

                        double aspectRatioValue = item.MediaAsset.Resolution.Height == 0 ? 0 : (double)item.MediaAsset.Resolution.Width / item.MediaAsset.Resolution.Height;

                       // The ratio is width over height, or 0 when height is 0; a 90 or 270
                       // orientation inverts it. For example, a 1920x1080 video with Orientation
                       // 90 gives 1.777..., inverted to 0.5625, so it counts as portrait.
                       if (item.MediaAsset.Orientation == 90 || item.MediaAsset.Orientation == 270)
                        {
                            aspectRatioValue = 1 / aspectRatioValue;
                        }
                        if (!DoubleUtilities.AreClose(aspectRatioValue, 0.5625))
                        {
                            isPortrait = false;
                            break;
                        }
                    }

                    if (item.Type == AssetType.Picture)
                    {
                        atLeastOneVideo = true;

                        // Pictures use the asset's AspectRatio value and Rotation instead of
                        // resolution and Orientation.
                        double aspectRatioValue = item.MediaAsset.AspectRatio.DoubleValue;
                        if (item.MediaAsset.Rotation == 90 || item.MediaAsset.Rotation == 270)
                        {
                            aspectRatioValue = 1 / aspectRatioValue;
                        }
                        if (!DoubleUtilities.AreClose(aspectRatioValue, 0.5625))
                        {
                            isPortrait = false;
                            break;
                        }

                    }
                }

                // atLeastOneVideo is set by pictures as well as videos; a list with neither,
                // including an empty one, is not portrait.
                if (!atLeastOneVideo && isPortrait)
                {
                    isPortrait = false;
                }
            }


            return isPortrait;
        }
    }
}
