/*
 * Takes files dragged from Windows Explorer onto a drop zone, or passed in as one '|'-separated
 * string, and turns them into a new editing or authoring project. A drop stores the file list and
 * starts a BackgroundWorker. The worker probes each file's media info and builds the combined
 * asset type, the highest frame rate and the largest resolution. At the same time a modal progress
 * dialog is queued on the dispatcher. When the worker completes, a dispatcher callback closes the
 * dialog, picks the project type, writes timeline settings from the gathered values and switches
 * mode. The fields hold the state of one drop at a time: ResetDropData clears them, and a new drop
 * is ignored while a file list is still held.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SelleVan;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.EditingUI;
using SelleVan.NVResources;
using MessageBox = SelleVan.EditingUI.MessageBox;

namespace SelleVan
{
    internal class DropZoneDragDrop : IDragDropHandler
    {
        /// <summary>
        /// Created on demand in ShowProgressDialog and set to null by CloseProgressDialog, so each
        /// drop builds a new dialog and view model.
        /// </summary>
        private ProgressDlg _progressDialog;
        private ProgressEventViewModel<int> _progressViewModel;
        /// <summary>
        /// Set by the dialog's cancel command. The worker loop checks it before each file, and the
        /// completion callback then discards the drop without switching mode.
        /// </summary>
        private bool _bCancel;
        private DragEventArgs _dragEventArgs;
        /// <summary>
        /// -1 means no video frame rate has been seen yet, so the first real rate found by
        /// OnDropped replaces it.
        /// </summary>
        private double _maxFrameRate = -1;
        /// <summary>
        /// Bitwise union of the types of every recognized file. If it is still None after probing,
        /// no file was a media asset and the import-failed message is shown.
        /// </summary>
        private AssetType _targetType;
        /// <summary>
        /// OnDropped starts this at -1 x -1 so the first video replaces it. A Width that is still
        /// not above 0 means no video supplied a resolution.
        /// </summary>
        private VMDResolution _maxResolution;
        /// <summary>
        /// Aspect ratio of the file that set _maxResolution, so the two always describe the same
        /// clip. It is null when no video replaced the starting resolution.
        /// </summary>
        private VMDAspectRatio? _aspectRatioOfMaxRes;
        /// <summary>
        /// ResetDropData detaches this worker's handlers and drops the reference, so OnDrop builds
        /// and wires a new worker for each drop.
        /// </summary>
        private BackgroundWorker _getMediaInfoWorker;
        /// <summary>
        /// Non-null and non-empty while a drop is being processed. OnDrop and
        /// OpenMediaFilesExternally return early in that state, so overlapping drops are ignored.
        /// </summary>
        private string[] _droppedFiles;

        public DropZoneDragDrop()
        {

        }

        #region IDragDropHandler Members

        public void OnCancelDragLeave(DragEventArgs e)
        {
        }

        /// <summary>
        /// Only drags that come from Windows Explorer get the Copy effect and are marked handled;
        /// other drags are left untouched.
        /// </summary>
        public void OnDragEnter(object sender, DragEventArgs e)
        {

            if (!DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        public void OnDragLeave(object sender, DragEventArgs e)
        {

            DragDropHelper.IsFromWindowsExplorer(e);
        }

        /// <summary>
        /// Repeats the Explorer check on every move so the Copy effect stays while the pointer is
        /// over the zone.
        /// </summary>
        public void OnDragOver(object sender, DragEventArgs e)
        {

            if (!DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        public void OnDrop(object sender, DragEventArgs e)
        {

            if (!DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            // A previous drop that is still being processed keeps its file list, so this drop is
            // ignored until ResetDropData clears it.
            if (_droppedFiles != null && _droppedFiles.Count() != 0)
            {
                return;
            }

            // Clears the values left by any earlier drop, including the old worker, before the new
            // list is stored.
            ResetDropData();

            _droppedFiles = DragDropHelper.GetDragFiles(e, true);
            // Nothing usable was dropped. The list is set back to null and no worker or dialog is
            // started.
            if (_droppedFiles == null || _droppedFiles.Count() == 0)
            {
                _droppedFiles = null;
                return;
            }

            _dragEventArgs = e;

            // MediaInfo the dropped files in background
            if (_getMediaInfoWorker == null)
            {
                // ResetDropData sets the worker to null, so this branch runs on each drop. It
                // wires both handlers and enables cancellation so that OnCancel can call
                // CancelAsync.
                _getMediaInfoWorker = new BackgroundWorker();
                _getMediaInfoWorker.RunWorkerCompleted += GetMediaInfo_RunWorkerCompleted;
                _getMediaInfoWorker.DoWork += GetMediaInfo_DoWork;
                _getMediaInfoWorker.WorkerSupportsCancellation = true;
            }
            // Probing runs off the UI thread, and the handlers read and write this object's fields
            // directly.
            _getMediaInfoWorker.RunWorkerAsync();

            // MediaInfo may cost a few seconds for large files, so SHOW progress dialog
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(
                () =>
                {
                    // ShowDialog blocks, so it is queued rather than called. OnDrop returns first,
                    // and the dialog is closed later by the completion callback, which is also
                    // queued.
                    ShowProgressDialog();
                }));

        }

        /// <summary>
        /// Public entry point that discards all state of the current drop.
        /// </summary>
        public void Reset()
        {
            ResetDropData();
        }
        #endregion

        /// <summary>
        /// Follows the same flow as OnDrop, for paths given as one '|'-separated string. For
        /// example, "a.mp4|b.jpg" becomes two entries. There is no Explorer check and no empty-list
        /// check, so an empty string yields one empty entry.
        /// </summary>
        public void OpenMediaFilesExternally(string mediafiles)
        {
            if (_droppedFiles != null && _droppedFiles.Count() != 0)
            {
                return;
            }

            Reset();

            _droppedFiles = mediafiles.Split('|');

            // MediaInfo the dropped files in background
            if (_getMediaInfoWorker == null)
            {
                _getMediaInfoWorker = new BackgroundWorker();
                _getMediaInfoWorker.RunWorkerCompleted += GetMediaInfo_RunWorkerCompleted;
                _getMediaInfoWorker.DoWork += GetMediaInfo_DoWork;
                _getMediaInfoWorker.WorkerSupportsCancellation = true;
            }
            _getMediaInfoWorker.RunWorkerAsync();

            // MediaInfo may cost a few seconds for large files, so SHOW progress dialog
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(
                () =>
                {
                    ShowProgressDialog();
                }));
        }

        #region private methods and members

        /// <summary>
        /// Returns every per-drop field to its idle value. It detaches the worker's handlers before
        /// dropping the reference, so a worker that finishes afterwards no longer calls back into
        /// this object.
        /// </summary>
        private void ResetDropData()
        {
            _dragEventArgs = null;
            _bCancel = false;
            _targetType = AssetType.None;
            // -1 is the value OnDropped compares frame rates against.
            _maxFrameRate = -1;
            _maxResolution = default(VMDResolution);
            _aspectRatioOfMaxRes = null;
            _droppedFiles = null;
            if (_getMediaInfoWorker != null)
            {
                _getMediaInfoWorker.RunWorkerCompleted -= GetMediaInfo_RunWorkerCompleted;
                _getMediaInfoWorker.DoWork -= GetMediaInfo_DoWork;
                _getMediaInfoWorker = null;
            }
        }

        /// <summary>
        /// Raised when probing ends; all UI work is marshalled to the dispatcher. The decision
        /// order is: cancelled, which resets; no media type, which shows the failure message and
        /// resets; otherwise choose the project type, switch mode, then reset.
        /// </summary>
        private void GetMediaInfo_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(
                () =>
                {
                    // CLOSE progress dialog
                    CloseProgressDialog();

                    // A cancel from the dialog overrides any results gathered before the loop
                    // stopped.
                    if (_bCancel)
                    {
                        ResetDropData();
                        return;
                    }

                    if (_targetType == AssetType.None)
                    {
                        ShowImportFailedMessage();
                        ResetDropData();
                        return;
                    }

                    // decide project type
                    DropZoneProjectType dropzoneProjectType = DropZoneProjectType.None;
                    // Any AVI, WMV or MPEG-4 video forces an editing project without asking.
                    // Otherwise the configured drop zone type is used, and if that is None the
                    // user picks a type in a dialog.
                    if ((_targetType & AssetType.AviVideo) != 0 || (_targetType & (AssetType.WmvVideo | AssetType.Mpeg4Video)) != 0)
                    {
                        dropzoneProjectType = DropZoneProjectType.Editing;
                    }
                    else if (AppSolution.Configuration.DropZone.DropZoneProjectType == DropZoneProjectType.None)
                    {
                        var projTypeSelectionDlg = new ProjectTypeSelectionDlg();
                        bool? dialogResult = projTypeSelectionDlg.ShowDialog();
                        // Closing or declining the selection dialog (a false or null result)
                        // abandons the drop.
                        if (dialogResult.HasValue && dialogResult.Value)
                        {
                            dropzoneProjectType = projTypeSelectionDlg.DropZoneProjectType;
                        }
                        else
                        {
                            ResetDropData();
                            return;
                        }
                    }
                    else
                    {
                        dropzoneProjectType = AppSolution.Configuration.DropZone.DropZoneProjectType;
                    }

                    if (dropzoneProjectType == DropZoneProjectType.Editing)
                    {
                        // save timeline setting parameters
                        DropZoneTimelineSetting dropzoneTimeSetting = new DropZoneTimelineSetting();
                        // An AVI drop whose largest video is at least 1920 wide gets 1920x1080 at
                        // 16:9. A union with neither the AviVideo nor the Video bits gets 720x480
                        // at 4:3. Otherwise the largest video's resolution, the highest frame rate
                        // and the matching aspect ratio are used.
                        if ((_targetType & AssetType.AviVideo) != 0 && _maxResolution.Width >= 1920)  // HD AVI
                        {
                            dropzoneTimeSetting.Resolution = VMDResolution.FromInt(1920, 1080);
                            dropzoneTimeSetting.AspectRatio = VMDAspectRatio.From16x9();
                        }
                        else if ((_targetType & AssetType.AviVideo) == 0 && (_targetType & AssetType.Video) == 0)
                        {
                            // neither AVI nor other video
                            dropzoneTimeSetting.Resolution = VMDResolution.FromInt(720, 480);
                            dropzoneTimeSetting.AspectRatio = VMDAspectRatio.From4x3();
                        }
                        else
                        {
                            // A width not above 0 means no video resolution was recorded, so the
                            // resolution already in DropZoneTimelineSetting is kept.
                            if (_maxResolution.Width > 0)
                            {
                                dropzoneTimeSetting.Resolution = _maxResolution;
                            }
                            dropzoneTimeSetting.FrameRate = VMDFrameRate.FromDouble(_maxFrameRate);
                            if (_aspectRatioOfMaxRes != null)
                            {
                                dropzoneTimeSetting.AspectRatio = _aspectRatioOfMaxRes.Value;
                            }
                        }

                        // The setting is published through a static only for the duration of
                        // SwitchEditingMode and is cleared right after. It must therefore be read
                        // during that call.
                        TimelineSetting.DropZoneTimelineSetting = dropzoneTimeSetting;

                        SwitchEditingMode();

                        TimelineSetting.DropZoneTimelineSetting = null;
                    }
                    else
                    {
                        SwitchAuthoringMode();
                    }

                    // Clears the state at the end so the next drop is accepted.
                    ResetDropData();
                }));
        }

        /// <summary>
        /// Runs on a thread-pool thread; the results go into the fields, not into e.Result.
        /// </summary>
        private void GetMediaInfo_DoWork(object sender, DoWorkEventArgs e)
        {
            OnDropped(e);
        }

        /// <summary>
        /// Probes the files one by one and stops early on _bCancel or a pending worker
        /// cancellation. Exceptions are logged per file and that file is skipped, so the rest are
        /// still probed. The frame rate and resolution maxima are tracked separately and can come
        /// from different files. For example, clips at 30 and 25 fps leave _maxFrameRate at 30.
        /// </summary>
        private void OnDropped(DoWorkEventArgs e)
        {
            AssetId assetId = null;

            _maxResolution = VMDResolution.FromInt(-1, -1);
            // Limits the missing-decoder message to one per drop.
            bool hasQuickTimeErrorShowed = false;

            foreach (string file in _droppedFiles)
            {
                if (_bCancel)
                {
                    break;
                }

                if (_getMediaInfoWorker.CancellationPending)
                {
                    // Flags the worker result as cancelled. The completion callback relies on
                    // _bCancel, which OnCancel sets together with CancelAsync.
                    e.Cancel = true;
                    break;
                }

                try
                {
                    try
                    {
                        assetId = LibraryHelper.GetMediaAssetRapidly(file);
                    }
                    catch (LackDecoderException) // some codec are not installed, e.g., .mov video
                    {
                        if (!hasQuickTimeErrorShowed)
                        {
                            hasQuickTimeErrorShowed = true;
                            // show message: "QuickTime is required for certain features in SelleVan. Learn more"
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                            new Action(
                                () =>
                                {
                                    // Built on the UI thread because this handler runs on the
                                    // worker thread. BeginInvoke does not wait, so probing
                                    // continues while the message is shown.
                                    var message = new StackPanel() { Children = { new TextBlock() { Text = Strings.EditingUIQuickTimeNeed, TextWrapping = TextWrapping.Wrap } } };

                                    MessageBox.Show(message, Strings.EditingUIDialogSelleVan, MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                                }));
                           
                        }
                        
                    }

                    // if not media asset type, assetId will be null
                    if (assetId == null)
                    {
                        continue;
                    }
                    
                    // Adds this file's type to the union, whose individual bits the completion
                    // callback tests.
                    _targetType |= assetId.Type;

                    if ((assetId.Type & AssetType.Video) != 0)
                    {
                        // Only video assets contribute frame rate, resolution and aspect ratio.
                        double frameRate = assetId.MediaAsset.FrameRate.DoubleValue;
                        if (frameRate > _maxFrameRate)
                        {
                            _maxFrameRate = frameRate;
                        }
                        if (assetId.MediaAsset.Resolution > _maxResolution)
                        {
                            _maxResolution = assetId.MediaAsset.Resolution;
                            _aspectRatioOfMaxRes = assetId.MediaAsset.AspectRatio;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is only traced; the loop moves on to the next file.
                    NVTrace.ErrorOutput("DropZone exception:  {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Records two analytics events, hands the dropped paths to the editing manager as
        /// pre-added files, then sends HomeEdit. The files are set before the command is sent.
        /// </summary>
        private void SwitchEditingMode()
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Use dropzone > switching to editing", "Editing", "Home screen");
                        
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");

            EditingViewSolution.Manager.SetPreAddedFiles(_droppedFiles);
            AMCMethods.CommandHandler(AMCCommandId.HomeEdit, IntPtr.Zero, IntPtr.Zero);       
        }

        private void SwitchAuthoringMode()
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Use dropzone > switching to authoring", "Authoring", "Home screen");

            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Authoring", "General", "Home screen");

            // Joins the paths with CRLF. For example, ["a.mpg","b.jpg"] becomes "a.mpg\r\nb.jpg".
            // A non-empty list is needed; this holds here because _targetType is only non-None
            // after at least one file was recognized.
            string dropFiles = _droppedFiles[0];
            for (int i = 1; i < _droppedFiles.Length; i++)
            {
                dropFiles += ("\r\n" + _droppedFiles[i]);
            }
            // The joined string is copied to unmanaged memory as UTF-16 and passed to HomeAdd as a
            // pointer.
            AMCMethods.CommandHandler(AMCCommandId.HomeAdd, System.Runtime.InteropServices.Marshal.StringToHGlobalUni(dropFiles), IntPtr.Zero);
                                    
            var discFormatSltDlg = new DiscFormatSelectionDlg(DiscFormatDlgType.NewProject);
            bool? dialogResult = discFormatSltDlg.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                
            }
            else
            {
                // If the disc format dialog is not confirmed, HomeAdd is sent again, this time
                // with a zero pointer.
                AMCMethods.CommandHandler(AMCCommandId.HomeAdd, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Called through the dispatcher. It creates the view model and dialog if needed and
        /// rebinds the cancel command to OnCancel. ShowDialog then blocks in a nested loop until
        /// CloseProgressDialog closes the dialog.
        /// </summary>
        private void ShowProgressDialog()
        {
            _bCancel = false;

            if (_progressViewModel == null)
            {
                // The range is 0 to 100, but the bar is indeterminate, so only a busy animation
                // shows.
                _progressViewModel = new ProgressEventViewModel<int>(0, 100)
                {
                    IsCancelEnabled = true,
                    IsIndeterminate = true,
                };
            }
            _progressViewModel.CancelCommand = new DelegateCommand<object>(OnCancel);
            _progressViewModel.Value = 0;

            if (_progressDialog == null)
            {

                _progressDialog = new ProgressDlg()
                {
                    DataContext = _progressViewModel
                };
            }

            _progressDialog.IsFinished = false;
            _progressDialog.ShowDialog();

        }

        /// <summary>
        /// Nulls both references so the next ShowProgressDialog builds a new dialog. Closing
        /// happens only if a dialog exists.
        /// </summary>
        private void CloseProgressDialog()
        {
            if (_progressDialog != null)
            {
                _progressDialog.IsFinished = true;
                _progressDialog.Close();
            }
            _progressDialog = null;
            _progressViewModel = null;
        }

        /// <summary>
        /// Sets _bCancel, which the loop sees before the next file and the completion callback sees
        /// afterwards. It also asks a still-running worker to cancel. The file currently being
        /// probed finishes first.
        /// </summary>
        private void OnCancel(object param)
        {
            _bCancel = true;

            if (_getMediaInfoWorker != null && _getMediaInfoWorker.IsBusy)
            {
                _getMediaInfoWorker.CancelAsync();
            }
        }

        /// <summary>
        /// Lists every dropped file name, not only the unrecognized ones, after the
        /// EditingUIUnableToInsert text, separated by ", ". Path.GetFileName strips the folders.
        /// </summary>
        private void ShowImportFailedMessage()
        {
            if (_droppedFiles != null && _droppedFiles.Length > 0)
            {
                string failedFiles = Strings.EditingUIUnableToInsert + " " + Path.GetFileName(_droppedFiles[0]);
                for (int i = 1; i < _droppedFiles.Length; i++)
                {
                    failedFiles += (", " + Path.GetFileName(_droppedFiles[i]));
                }

                var message = new StackPanel() { Children = { new TextBlock() { Text = failedFiles, TextWrapping = TextWrapping.Wrap } } };

                MessageBox.Show(message, Strings.EditingUIDialogSelleVan, MessageBoxButtons.OK, MessageBoxImage.Hand);
            }
        }

        #endregion
    }
}
