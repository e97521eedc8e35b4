/*
 * Scans the given paths for media on a worker thread while the UI thread shows a modal wait
 * dialog, then asks the user to narrow the results and reports the outcome through OnFinish. Scan
 * must be called first: it stores the view's dispatcher, starts a ProgressTimer and launches the
 * thread that runs RunThread. The timer's first tick moves the status to ProgressUndefined, which
 * opens the wait dialog, and reaching Finished or Aborted closes it. The status only moves forward
 * under a static lock, so whichever of finish and abort comes first wins and the later one is
 * ignored. Follow-up selection dialogs are shown synchronously through the dispatcher while the
 * worker thread waits.
 */
using System;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows;
using System.Timers;

using Ellemex.Recode.Dialogs;
using Ellemex.Recode.Resources;
using Ellemex.Recode.CommonContracts;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Provides scanning for directory with custom dialog that runns inside thread
    /// </summary>
    public class ThreadedPathScanner : NotifyPropertyBase
    {
        #region Members
        /// <summary>
        /// Scaning class instance
        /// </summary>
        ImportPathScanner _importScanner;

        /// <summary>
        /// Cuurent disptatcher, where ScanUIDlg live
        /// </summary>
        Dispatcher _dispatcher;

        /// <summary>
        /// Accepted MediaType
        /// </summary>
        MediaSourceType _acceptedMediaType;

        /// <summary>
        /// Controlling current progress for import operation
        /// </summary>
        ProgressTimer _timer;

        /// <summary>
        /// Scanner thread
        /// </summary>
        Thread _scanThread;

        /// <summary>
        /// Progress Dialog
        /// </summary>
        PathScanWaitDlg _scanProgressDlg;

        /// <summary>
        /// Current status of import scanner
        /// </summary>
        ImportScanerStatus _importScanStatus;

        /// <summary>
        /// Avoid deadlocks while importing and scanning paths
        /// </summary>
        static readonly object StatusMutex = new object();
        /// <summary>
        /// Guards _scanProgressDlg; it is taken only inside the actions queued on the dispatcher.
        /// </summary>
        object _importDlgLocker = new object();
        #endregion

        #region Delegates
        /// <summary>
        /// OnFinish is raised on the scan thread, not the UI thread, so handlers that touch UI must
        /// marshal the call themselves.
        /// </summary>
        public delegate void OnFinishHandler(object sender, PathScanFinishedArgs e);

        /// <summary>
        /// Called at the end of scan (success or aborted)
        /// </summary>
        public event OnFinishHandler OnFinish = delegate { };
        #endregion

        #region Properties

        public ImportPathScanner ImportPathsScanner
        {
            get
            {
                return _importScanner;
            }
        }

        /// <summary>
        /// Reset to false by each Scan call; the outcome itself travels in
        /// PathScanFinishedArgs.ScanResult.
        /// </summary>
        public bool Success { get; private set; }

        #region Commands
        /// <summary>
        /// Command "abort seaching of import"
        /// </summary>
        public ICommand AbortScannerCommand
        {
            get
            {
                // Created once on first access and then reused. The wait dialog gets this instance
                // as its DataContext, which lets it reach the command.
                if (_abortScannerCommand == null)
                {
                    _abortScannerCommand = new RelayCommand((param) =>
                    {
                        Abort();
                    });
                }
                return _abortScannerCommand;
            }
        }
        private RelayCommand _abortScannerCommand;
        #endregion

        /// <summary>
        /// Status of ScanUIDlg - finished, aborted, or in-progress
        /// </summary>
        public ImportScanerStatus ImportScanStatus
        {
            get { return _importScanStatus; }
        }

        #endregion

        #region Implementation
        /// <summary>
        /// Advances the scan status and shows or closes the progress dialog accordingly
        /// </summary>
        /// <param name="newScanStatus"></param>
        void SetStatus(ImportScanerStatus newScanStatus)
        { 
            // StatusMutex is static, so status changes of all scanner instances are serialized on
            // one lock.
            lock (StatusMutex) 
            {
                // Status only advances in enum order. Example: if the scan finishes before the
                // first timer tick, Started goes straight to Finished and the later
                // ProgressUndefined request is dropped, so no dialog ever appears; an Abort after
                // Finished likewise does nothing.
                if (newScanStatus <= _importScanStatus) return;
                _importScanStatus = newScanStatus;

                switch (_importScanStatus)
                    {
                        case ImportScanerStatus.ProgressUndefined:
                        {
                            // Queued asynchronously because OnTimer calls SetStatus while the UI
                            // thread may be busy. ShowDialog then runs a nested message loop on
                            // the UI thread until the dialog closes. This branch returns without
                            // queuing a close.
                            _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                // The close action queued later runs inside ShowDialog's nested
                                // loop on the same UI thread. Monitor locks are reentrant for
                                // their owning thread, so it can enter this lock while ShowDialog
                                // still holds it.
                                lock (_importDlgLocker)
                                {
                                    _scanProgressDlg = new PathScanWaitDlg();
                                    _scanProgressDlg.DataContext = this;
                                    _scanProgressDlg.Owner = Application.Current.MainWindow;
                                    _scanProgressDlg.ShowDialog();
                                }
                            }));
                        }
                        return;

                        // Nothing is shown yet. Returning early also matters because Scan sets
                        // this status before _timer and _scanThread exist.
                        case ImportScanerStatus.Started:
                            return;

                        case ImportScanerStatus.Aborted:
                            // Aborting the worker raises ThreadAbortException inside RunThread,
                            // and the thread lambda in Scan catches it to report a Failure.
                            _scanThread.Abort();
                            _timer.Stop();
                            break;

                        case ImportScanerStatus.Finished:
                            _timer.Stop();
                            break;
                    }
                // For Aborted and Finished, the dialog is closed on the UI thread. This action is
                // queued at the same priority after any pending open action, so it runs after the
                // dialog has been created.
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    lock (this._importDlgLocker)
                    {
                        // Null when the dialog was never opened, for example in a scan that
                        // finished before the first tick, or when it is already closed.
                        if (null != this._scanProgressDlg)
                        {
                            this._scanProgressDlg.Close();
                            this._scanProgressDlg = null;
                        }
                    }
                }));
                return;
            }
        }


        /// <summary>
        /// Controlls the progress bar inside the progress dialog
        /// </summary>
        void OnTimer(Object source, ElapsedEventArgs e)
        {
            // Reads the status without the lock; once the status is Aborted or Finished, the timer
            // just stops itself.
            if (_importScanStatus >= ImportScanerStatus.Aborted) // stop timer, operation was aborted or finished
            {
                _timer.Stop();
                return;
            }

            // Only the first tick acts: it switches the timer into progress mode and requests the
            // wait dialog. Later ticks find ProgressMode set and do nothing here.
            if (!_timer.ProgressMode)
            {
                _timer.SwithToProgressMode(300);
                SetStatus(ImportScanerStatus.ProgressUndefined);
            }
        }

        /// <summary>
        /// Method that runs inside the thread. Calls the scanner property, makes sure if import is done with
        /// optical disc right, or calles the property that provides the dialog for manual selection of media type.
        /// Controlls the progress dialog.
        /// </summary>
        /// <returns>User abort, failure or success</returns>
        FileScanResult RunThread()
        {
            // Blocks this worker thread until the scan ends. Finished is set right after, so the
            // wait dialog closes before any follow-up dialog appears.
            PathScannerResult scanResult = _importScanner.StartScan();
            SetStatus(ImportScanerStatus.Finished);

            if (scanResult == PathScannerResult.XPUdfAccessFailure)
            {
                // Invoke waits until the user dismisses this dialog, and the scan is then reported
                // as a user abort.
                Application.Current.Dispatcher.Invoke(new Action(()=>
                {
                    new XpUdfAccessDlg{Owner = Application.Current.MainWindow}.ShowDialog();
                }));
                return FileScanResult.UserAbort;
            }

            // 0 means no type has been chosen; it stays 0 if nothing is found.
            _acceptedMediaType = 0;

            int foundTypesCount = 0;
            MediaSourceType foundTypes = 0;
            foreach (var foundType in this._importScanner.FoundTypes)
            {
                // A type counts only if something was found for it, it is not Unsupported and it
                // was requested. Example: requesting Video and Audio and finding Video 3, Audio 0
                // and Unsupported 2 gives a count of 1 with foundTypes set to Video.
                if (foundType.Value > 0
                    && foundType.Key != MediaSourceType.Unsupported
                    && (this._importScanner.RequestedSouceTypes & foundType.Key) != 0)
                {
                    foundTypesCount++;
                    foundTypes = foundTypes | foundType.Key;
                }
            }

            if (foundTypesCount == 0)
            {
                string message = string.Empty;
                // The message key is chosen by the exact requested combination; any combination
                // not listed gets the generic no-media message.
                switch (this._importScanner.RequestedSouceTypes)
                {
                    case MediaSourceType.Video:
                        message = "idsDlgMessageNoDVDFound";
                        break;
                    case MediaSourceType.DVD:
                    case MediaSourceType.BD:
                    case MediaSourceType.DVD | MediaSourceType.BD:
                        message = "idsDlgMessageNoBDFound";
                        break;
                    case MediaSourceType.Audio:
                        message = "idsDlgMessageNoAudioFound";
                        break;
                    case MediaSourceType.Folder:
                        message = "idsDlgMessageNoVideoFound";
                        break;
                    default:
                        message = "idsDlgMessageNoMediaFilesFound";
                        break;
                }
                this.ShowLocalizedMessage(message, "idsDlgCaptionImportFailed");
            }
            else if (foundTypesCount == 1 || foundTypes == (MediaSourceType.DVD | MediaSourceType.BD))
            {
                // A single found type, or exactly the DVD and BD pair, is taken without asking;
                // the DVD and BD pair is resolved later in the optical disc step.
                this._acceptedMediaType = foundTypes;
            }
            else
            {
               // Several types were found, so the user picks one in a dialog shown synchronously
               // on the view's dispatcher. The lambda writes _acceptedMediaType on the UI thread,
               // and this thread reads it after Invoke returns.
               _dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    var mediaTypeDlg = new SelectMediaSourceDlg(foundTypes);
                    mediaTypeDlg.ShowDialog();
                    _acceptedMediaType = mediaTypeDlg.Result;
                }));

                // A Result of 0 means the type dialog was cancelled.
                if (_acceptedMediaType == 0)
                {
                    return FileScanResult.UserAbort;
                }
            }

            if (_acceptedMediaType == MediaSourceType.Unsupported)
            {
                // An Unsupported choice ends the scan with a message and Failure.
                this.ShowLocalizedMessage("idsDlgMessageUnsupportedMedia", "idsDlgCaptionImportFailed");
                return FileScanResult.Failure;
            }

            // remove all things we don't need at the moment
            _importScanner.RemoveAllButThis(_acceptedMediaType);

            // select folder in optical disc
            if ((this._acceptedMediaType & MediaSourceType.DVD) != 0
                || (this._acceptedMediaType & MediaSourceType.BD) != 0
                || this._acceptedMediaType == MediaSourceType.Video
                || this._acceptedMediaType == MediaSourceType.Unsupported)
            {
                // The disc choice is offered only when more than one matching source was found.
                // Example: DVD 1 and BD 1 with DVD|BD accepted gives 2, so the user is asked,
                // whereas a single DVD is taken directly.
                bool shallAsk;
                if (this._acceptedMediaType == (MediaSourceType.DVD | MediaSourceType.BD))
                {
                    shallAsk = this._importScanner.FoundTypes[MediaSourceType.DVD]
                        + this._importScanner.FoundTypes[MediaSourceType.BD] > 1;
                }
                else
                {
                    shallAsk = this._importScanner.FoundTypes[this._acceptedMediaType] > 1;
                }

                if (shallAsk)
                {
                    bool shallQuit = false;
                    // Shown synchronously like the type dialog; shallQuit is written on the UI
                    // thread and read here after Invoke returns.
                    this._dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        var dlg = new SelectOpticalDiscSourceDlg(this._importScanner, this._acceptedMediaType);
                        dlg.ShowDialog();

                        // A null Result means the user cancelled, which ends the scan as a user
                        // abort; otherwise the scanner keeps only the chosen source.
                        shallQuit = (dlg.Result == null);
                        if(!shallQuit)
                        {
                            this._importScanner.RemoveAllButThis(dlg.Result);
                        }
                    }));
                    if (shallQuit)
                    {
                        return FileScanResult.UserAbort;
                    }
                }

                if (this._acceptedMediaType == (MediaSourceType.DVD | MediaSourceType.BD))
                {
                    // The combined DVD|BD value is reduced to one type for the result: DVD if the
                    // scanner reports any DVD, otherwise BD.
                    this._acceptedMediaType = this._importScanner.FoundTypes[MediaSourceType.DVD] > 0 ? 
                        MediaSourceType.DVD : MediaSourceType.BD;
                }
            }

            // Success requires at least one entry left in the scanner after all the narrowing;
            // otherwise the result is Failure.
            return _importScanner.Count > 0 ? FileScanResult.Success : FileScanResult.Failure;
        }

        #region Misc
        private void ShowLocalizedMessage(string message, string caption)
        {
            RecodeMessageBox.ShowLocalized(message, caption);
        }
        #endregion

        #endregion

        #region Public Methods
        /// <summary>
        /// Start method for scan operation, what shall be done, when and how it will be finished
        /// </summary>
        /// <param name="sourceTypes">What kind of sources, the scanner shall search for.</param>
        /// <param name="sourcePaths">list of paths (being interested in)</param>
        /// <param name="dispatcher">Dispatcher of View, where to marshal</param>
        /// <param name="addingStrategy">Chosen adding strategy to control adding behavior</param>
        public void Scan(MediaSourceType sourceTypes, string[] sourcePaths, Dispatcher dispatcher,
            AddingStrategy addingStrategy = AddingStrategy.Replace,
            bool deleteSourceWhenNotNeeded = false)
        {
            // Stored first because SetStatus queues the dialog actions on this dispatcher.
            _dispatcher = dispatcher;
            this.Success = false;
            SetStatus(ImportScanerStatus.Started);

            // Create controlling instances
            _timer = new ProgressTimer(1000, new ElapsedEventHandler(OnTimer));
            _importScanner = new ImportPathScanner(sourceTypes, sourcePaths);

            // Started before the thread, so its first tick can open the wait dialog while the scan
            // is still running.
            _timer.Start();

            _scanThread = new Thread(() =>
            {
                try
                {
                    FileScanResult scanResult = RunThread();

                    // FoundPaths is empty unless the result is Success; this runs on the worker
                    // thread.
                    this.OnFinish(this, new PathScanFinishedArgs
                    {
                        FoundPaths = scanResult == FileScanResult.Success ?
                            _importScanner.ToStringArray() : new string[] { },
                        MediaType = _acceptedMediaType,
                        ScanResult = scanResult,
                        AddingStrategy = addingStrategy,
                        DeleteSourceWhenNotNeeded = deleteSourceWhenNotNeeded
                    });
                }
                catch (ThreadAbortException)
                {
                    // Reached when Abort stops the thread, and reported as a Failure with no
                    // paths. The ThreadAbortException is rethrown automatically at the end of this
                    // catch block, so the line after it runs only on the normal path.
                    this.OnFinish(this, new PathScanFinishedArgs
                    {
                        FoundPaths = new string[] { },
                        MediaType = _acceptedMediaType,
                        ScanResult = FileScanResult.Failure,
                        AddingStrategy = addingStrategy,
                        DeleteSourceWhenNotNeeded = deleteSourceWhenNotNeeded
                     });
                }
                _timer.Dispose();
            });
            _scanThread.Start();
        }

        /// <summary>
        /// Can be called while searching is running (i.e by pressing progress dialogs abort-button).
        /// </summary>
        public void Abort()
        {
            // Aborts the worker and closes the dialog only if the status has not yet reached
            // Aborted or Finished.
            SetStatus(ImportScanerStatus.Aborted);
        }

        #endregion

        #region declaration of unexposed types
        /// <summary>
        /// Members are compared by order: SetStatus accepts only a higher value, and OnTimer treats
        /// Aborted and above as ended, so reordering them changes behavior.
        /// </summary>
        public enum ImportScanerStatus
        {
            Idle = 0,
            Started,
            ProgressUndefined,
            Aborted,
            Finished
        }
        #endregion
    }
}
