/*
 * Shows the music found by a detection pass and exports the clips the user selects. Setting
 * DetectResults rebuilds the list of item view models. AddToFile asks for a folder, sends
 * ExportMusic a start operation, and then polls with an ongoing operation on a 0.4 second timer
 * until the call reports completion. AbortExporting sends an abort operation instead. The start,
 * tick and abort paths share _audioType and the IsRunning, IsExporting and CanDetect flags, so
 * they must run in that order on the UI thread.
 */
using System;
using System.Text;
using System.Collections.ObjectModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using SelleVan.Assets.Interface;
using SelleVan.Common;
using static SelleVan.Common.AMCMethods;

using VisionResources = SelleVan.NVResources;
using System.Windows.Threading;
namespace SelleVan.EditingUI
{
    public class MusicDetectViewModel : DetectViewModel
    {
        /// <summary>
        /// A new timer is made for each export in SetupTimer; it stays null until the first export,
        /// which is why StopTimer checks for null.
        /// </summary>
        private DispatcherTimer _timer;
        private Collection<ClipInfo> _selectedClips;
        private bool _isExporting = false;
        /// <summary>
        /// Stored when an export starts so that every later poll and the abort call pass the same
        /// audio type as the start call.
        /// </summary>
        private string _audioType = string.Empty;
        private SelleVan.Common.DelegateCommand<object> _addToFileCommand;

        public MusicDetectViewModel(AssetId assetId, string fileName, int thumbnailWidth, int thumbnailHeight, long leftOffset, long duration)
            : base(assetId, fileName, thumbnailWidth, thumbnailHeight, leftOffset, duration)
        {

        }

        /// <summary>
        /// Created once on first access and reused after that. The command parameter must not be
        /// null, because its ToString result becomes the audio type. Can-execute returns true, so
        /// the command is never disabled.
        /// </summary>
        public SelleVan.Common.DelegateCommand<object> AddToFileCommand
        {
            get
            {
                if (_addToFileCommand == null)
                {
                    _addToFileCommand = new SelleVan.Common.DelegateCommand<object>(param =>
                    {
                        string audioType = param.ToString();
                        AddToFile(audioType);
                    }, param =>
                    {
                        return true;
                    });
                }
                return _addToFileCommand;
            }
        }

        public override bool IsMusicDetect
        {
            get
            {
                return true;
            }
        }

        public override bool IsAdDetect
        {
            get
            {
                return false;
            }
        }

        public override bool CanMultiSelect
        {
            get
            {
                return true;
            }
        }

        public bool IsExporting
        {
            get
            {
                return _isExporting;
            }
            set
            {
                _isExporting = value;
                OnPropertyChanged("IsExporting");
            }
        }

        /// <summary>
        /// A count above one uses the plural format string, while zero or one uses the singular
        /// one. HasDetectItem is true for any nonzero count.
        /// </summary>
        public override void UpdateDetectedNum()
        {
            if (_AdItems.Count > 1)
            {
                DetectMarksNum = String.Format(VisionResources.Strings.GetString("idsDetectedMusics"), _AdItems.Count);
            }
            else
            {
                DetectMarksNum = String.Format(VisionResources.Strings.GetString("idsDetectedMusic"), _AdItems.Count);
            }
            HasDetectItem = _AdItems.Count == 0 ? false : true;
        }

        /// <summary>
        /// Setting a non-null collection replaces every item. Setting null stores null and leaves
        /// the current items as they are.
        /// </summary>
        public override Collection<AdDetectionInfo> DetectResults
        {
            get
            {
                return _detectResults;
            }
            set
            {
                _detectResults = value;
                if (_detectResults != null)
                {
                    _AdItems.Clear();
                    foreach (AdDetectionInfo info in _detectResults)
                    {
                        DetectItemViewModel item = new MusicDetectItemViewModel(_fileName, this);
                        item.MarkIn = info.StartTime;
                        // MarkOut is start plus duration, so a result starting at 10 with a
                        // duration of 5 becomes the range 10 to 15.
                        item.MarkOut = info.StartTime + info.Duration;
                        item.LoadThumbnail(_thumbnailWidth, _thumbnailHeight);
                        _AdItems.Add(item);
                        // Only the first new item is selected, and only when nothing was selected
                        // before. If a selection survives from earlier results, none of the new
                        // items is selected.
                        if (SelectedItem == null)
                        {
                            item.IsSeleted = true;
                            SelectedItem = item;
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilt on every get from the current selection, reusing one collection instance, so a
        /// reference kept by a caller changes on the next get. Only items with IsAd false and
        /// IsSeleted true are included, each with duration MarkOut minus MarkIn.
        /// </summary>
        public Collection<ClipInfo> SelectedClips
        {
            get
            {
                if (_selectedClips == null)
                {
                    _selectedClips = new Collection<ClipInfo>();
                }

                _selectedClips.Clear();
                foreach (DetectItemViewModel item in _AdItems)
                {
                    if (!item.IsAd && item.IsSeleted == true)
                    {
                        _selectedClips.Add(new ClipInfo() { StartTime = item.MarkIn, Duration = item.MarkOut - item.MarkIn });
                    }
                }

                return _selectedClips;
            }
        }

        /// <summary>
        /// If the user cancels the dialog, no state changes. The folder last used for export is
        /// preselected when one is stored.
        /// </summary>
        private void AddToFile(string audioType)
        {
            using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderBrowserDialog.ShowNewFolderButton = true;
                if (!string.IsNullOrEmpty(SelleVan.Editing.EditingSolution.Configuration.Editing.ExportMusicDirectory))
                {
                    folderBrowserDialog.SelectedPath = SelleVan.Editing.EditingSolution.Configuration.Editing.ExportMusicDirectory;
                }
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _audioType = audioType;
                    string path = folderBrowserDialog.SelectedPath;  
                    // The chosen folder is saved to configuration before the export starts, so it
                    // is kept even if the start call fails.
                    SelleVan.Editing.EditingSolution.Configuration.Editing.ExportMusicDirectory = path;
                    double ratio = 0;
                    bool isCompleted = false;
                    // The running, exporting and can-detect flags are set before the start call,
                    // so detection stays disabled for the whole export. The timer tick,
                    // AbortExporting or a failed start call resets them.
                    IsRunning = true;
                    IsExporting = true;
                    CanDetect = false;
                    DetectProgress = 0;
                    StatusDescription = VisionResources.Strings.GetString("idsExporting");//"Exporting";
                    // The ratio and completion values returned here are discarded; progress is
                    // reported by the timer ticks.
                    bool exportSuccess = SelleVan.Common.AMCMethods.ExpressFunc.ExportMusic(_audioType, ExMediaDetectionOperation.EXTR_StartChanel, path, SelectedClips, ref ratio, ref isCompleted);     
                    if (exportSuccess)
                    {
                        SetupTimer();
                    }
                    else
                    {
                        IsRunning = false;
                        IsExporting = false;
                        CanDetect = true;
                    }
                }
            }
        }

        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher thread, so the tick handler can set
        /// bound properties and show a dialog directly.
        /// </summary>
        private void SetupTimer()
        {
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(0.4);
            StartTimer();
        }

        private void StartTimer()
        {
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Start();
        }

        /// <summary>
        /// The null check covers an abort requested before any export has created a timer.
        /// </summary>
        private void StopTimer()
        {
            if (_timer == null)
            {
                return;
            }
            _timer.Stop();
            _timer.Tick -= new EventHandler(_timer_Tick);
        }

        /// <summary>
        /// Polls with an empty path, and reads SelectedClips again each time, so the current
        /// selection is what gets passed. On completion the flags and the timer are reset, and the
        /// failure dialog is shown only when the call reported failure. Before completion, only the
        /// progress ratio is updated.
        /// </summary>
        void _timer_Tick(object sender, object e)
        {
            double ratio = 0;
            bool isCompleted = false;
            bool exportSuccess = SelleVan.Common.AMCMethods.ExpressFunc.ExportMusic(_audioType, ExMediaDetectionOperation.EXTR_OngoingChanel, "", SelectedClips, ref ratio, ref isCompleted);
            if (isCompleted)
            {
                IsRunning = false;
                IsExporting = false;
                CanDetect = true;
                StopTimer();
                if (!exportSuccess)
                {
                    new FailedMessagesDlg() { TitleName = VisionResources.Strings.GetString("Vision.ApplicationName"), SubTitle = VisionResources.Strings.GetString("idsErrorCopyFiles"), Owner = Application.Current.MainWindow }.ShowDialog();
                }
            }
            else
            {
                DetectProgress = ratio;
            }  
        }

        /// <summary>
        /// The timer is stopped before the abort call so that no poll runs afterwards. The result
        /// of the abort call is ignored, and the progress and flags are reset no matter what it
        /// returns.
        /// </summary>
        public void AbortExporting()
        {
             StopTimer();
             double ratio = 0;
             bool isCompleted = false;
             SelleVan.Common.AMCMethods.ExpressFunc.ExportMusic(_audioType, ExMediaDetectionOperation.EXTR_AbortChanel, "", SelectedClips, ref ratio, ref isCompleted);// abort

             DetectProgress = 0;
             IsRunning = false;
             IsExporting = false;
             CanDetect = true;
        }
    }
}
