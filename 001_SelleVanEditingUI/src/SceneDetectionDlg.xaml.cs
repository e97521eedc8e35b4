/*
 * Dialog that runs scene detection on one clip of a file's stream, driven in two phases by one
 * button. The first click sends DoDetection a start operation and polls with an ongoing operation
 * every 0.4 seconds, updating progress. When detection completes, the dialog shows the scene count
 * and the button becomes Apply; a second click closes with DialogResult true. After completion,
 * changing sensitivity or minimum scene length queries the results again and recounts. Unloading
 * stops polling and sends an abort when detection is still running.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Forms;



using SelleVan.Common;



using SelleVan.Assets.Interface;


using static SelleVan.Common.AMCMethods;

using System.Configuration;
using Ellemex.Framework.UXLibrary.Controls;
using VisionResources = SelleVan.NVResources;
using System.Windows.Threading;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for SceneDetectionDlg.xaml
    /// </summary>
    public partial class SceneDetectionDlg : ToolWindow
    {
        private Collection<ClipInfo> _clips;
        private string _fileName = string.Empty;
        private ClipInfo _clipInfo = new ClipInfo() { StartTime = 0, Duration = 0 };
        /// <summary>
        /// Stays -1 only until the constructor stores the caller's index.
        /// </summary>
        private int _streamIndex = -1;
        private DispatcherTimer _timer;
        /// <summary>
        /// True from the start click until completion. Dlg_Unloaded uses it to decide whether an
        /// abort is needed.
        /// </summary>
        private bool _isRunning = false;

        /// <summary>
        /// Floor for the minimum scene length range in seconds. The slider maximum is at least
        /// twice this, and the starting value is the midpoint between this and the maximum.
        /// </summary>
        private double l_MinMinSceneLength = (double)1;//second

        public SceneDetectionDlg(string fileName, int streamIndex, ClipInfo itemInfo)
        {
            _fileName = fileName;
            _streamIndex = streamIndex;
            _clipInfo = itemInfo;
            InitializeComponent();
            this.Owner = AppSolution.MainWindow;
            this.DataContext = this;
        }

        public double Sensitivity
        {
            get { return (double)GetValue(SensitivityProperty); }
            set { SetValue(SensitivityProperty, value); }
        }

        /// <summary>
        /// Defaults to 50, but Dlg_Loaded overwrites it from configuration. The change callback
        /// recounts scenes once detection has finished.
        /// </summary>
        static public readonly DependencyProperty SensitivityProperty =
            DependencyProperty.Register("Sensitivity", typeof(double), typeof(SceneDetectionDlg),
                                        new FrameworkPropertyMetadata((double)50, OnSensitivityChanged));

        private static void OnSensitivityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SceneDetectionDlg dlg = d as SceneDetectionDlg;
            if (dlg != null)
            {
                dlg.UpdateScanResult();
            }
        }

        public double MinSceneLength
        {
            get { return (double)GetValue(MinSceneLengthProperty); }
            set { SetValue(MinSceneLengthProperty, value); }
        }

        /// <summary>
        /// Defaults to 1. Dlg_Loaded resets it to the midpoint of the slider range.
        /// </summary>
        static public readonly DependencyProperty MinSceneLengthProperty =
           DependencyProperty.Register("MinSceneLength", typeof(double), typeof(SceneDetectionDlg),
                                       new FrameworkPropertyMetadata((double)1, OnMinSceneLengthChanged));

        private static void OnMinSceneLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SceneDetectionDlg dlg = d as SceneDetectionDlg;
            if (dlg != null)
            {
                dlg.UpdateScanResult();
            }
        }


        public double DetectProgress
        {
            get { return (double)GetValue(DetectProgressProperty); }
            set { SetValue(DetectProgressProperty, value); }
        }

        public int DetectResult
        {
            get { return (int)GetValue(DetectResultProperty); }
            set { SetValue(DetectResultProperty, value); }
        }

        public static readonly DependencyProperty DetectProgressProperty =
            DependencyProperty.Register("DetectProgress", typeof(double), typeof(SceneDetectionDlg), new FrameworkPropertyMetadata((Double)0, null));

        public static readonly DependencyProperty DetectResultProperty =
            DependencyProperty.Register("DetectResult", typeof(int), typeof(SceneDetectionDlg), new FrameworkPropertyMetadata((int)0, null));


        private bool _isFinished = false;
        /// <summary>
        /// Set only by the timer tick on completion and reset in Dlg_Loaded. It controls whether
        /// the OK button starts detection or applies, and whether parameter changes recount.
        /// </summary>
        public bool IsDetectFinish
        {
            get
            {
                return _isFinished;
            }
            set
            {
                _isFinished = value;
            }
        }

        private void SetupTimer()
        {
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(0.4);
            StartTimer();
        }

        /// <summary>
        /// Skips the detection call when detection has already finished. Otherwise it overwrites
        /// Clips with whatever the ongoing call returns, including partial results.
        /// </summary>
        void _timer_Tick(object sender, object e)
        {
            double ratio = 0;
            bool isCompleted = false;
            if (!IsDetectFinish)
            {
                Clips = ExpressFunc.DoDetection(ExtDetectionType.extdtSceneDetect, ExMediaDetectionOperation.EXTR_OngoingChanel, _fileName, _streamIndex,
                      _clipInfo, MinSceneLength, Sensitivity, ref ratio, ref isCompleted);
            }

            if (isCompleted || IsDetectFinish)
            {
                if (!IsDetectFinish)
                {
                    // Progress is forced to 100 on completion instead of using the last reported
                    // ratio.
                    DetectProgress = 100;
                    IsDetectFinish = true;
                }
                StopTimer();
                _isRunning = false;
                //detect result
                if (Clips != null)
                {
                    // Adds one when the first clip starts after zero. For example, clips starting
                    // at 5 and 20 give a count of 3.
                    DetectResult = Clips.Count;
                    if ((Clips.Count > 0) && (Clips[0].StartTime != 0))
                        DetectResult++;
                }

                // Re-enables the button disabled by the start click and relabels it, so its next
                // click goes through the finished branch of OKButton_Click.
                OKButton.IsEnabled = true;
                DetectedScenes.Visibility = System.Windows.Visibility.Visible;
                DetectedResult.Visibility = System.Windows.Visibility.Visible;
                OKButton.Content = VisionResources.Strings.GetString("EditingUI.Apply");// Apply
            }
            else
            {
                DetectProgress = ratio;
            }
        }

        private void StartTimer()
        {
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Start();
        }

        private void StopTimer()
        {
            _timer.Stop();
            _timer.Tick -= new EventHandler(_timer_Tick);
        }

        public Collection<ClipInfo> Clips
        {
            get { return _clips; }
            set { _clips = value; }
        }

        /// <summary>
        /// After completion it only closes with a true result. Otherwise it starts detection; the
        /// start call's return value and outputs are not checked, and polling decides the outcome.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (_isFinished)
            {
                this.DialogResult = true;
                this.Close();
                return;
            }
            double ratio = 0;
            bool isCompleted = false;
            ExpressFunc.DoDetection(ExtDetectionType.extdtSceneDetect, ExMediaDetectionOperation.EXTR_StartChanel, _fileName, _streamIndex, _clipInfo, MinSceneLength, Sensitivity, ref ratio, ref isCompleted);

            SetupTimer();

            _isRunning = true;

            // Disabled until the timer tick sees completion, so detection cannot be started twice.
            OKButton.IsEnabled = false;

        }

        /// <summary>
        /// Stops the timer only when it exists and is enabled. It sends an abort only while
        /// detection is in progress, not after completion.
        /// </summary>
        private void Dlg_Unloaded(object sender, RoutedEventArgs e)
        {
            //Stopping timer.
            if (_timer != null)
            {
                if (_timer.IsEnabled)
                {
                    StopTimer();
                }
            }

            if (_isRunning)
            {
                double ratio = 0;
                bool isCompleted = false;
                ExpressFunc.DoDetection(ExtDetectionType.extdtSceneDetect, ExMediaDetectionOperation.EXTR_AbortChanel, _fileName, _streamIndex,
                            _clipInfo, MinSceneLength, Sensitivity, ref ratio, ref isCompleted);
            }

        }

        /// <summary>
        /// Both flags are cleared before Sensitivity and MinSceneLength are assigned. Their change
        /// callbacks then reach UpdateScanResult and return early instead of querying.
        /// </summary>
        private void Dlg_Loaded(object sender, RoutedEventArgs e)
        {
            _isRunning = false;
            _isFinished = false;

            //Max scence length
            double MaxSceneLength = _clipInfo.Duration / 100000000;//second

            //Sensitivity
            Sensitivity = SelleVan.Editing.EditingSolution.Configuration.Editing.SceneDetectionSensitivity;

            //Detect result
            DetectResult = 0;

            //MinSceneLength
            MaxSceneLength = Math.Max(MaxSceneLength, l_MinMinSceneLength * 2.0);
            minFloatUpDown.MaxValue = minLengthSlider.Maximum = MaxSceneLength;
            MinSceneLength = (l_MinMinSceneLength + MaxSceneLength)/2.0;
            DetectProgress = 0;
            DetectedScenes.Visibility = System.Windows.Visibility.Collapsed;
            DetectedResult.Visibility = System.Windows.Visibility.Collapsed;
            // The resource strings hold a literal backslash-n sequence, which is replaced here
            // with a real line break for the tooltip.
            this.minLengthSlider.ToolTip = VisionResources.Strings.GetString("idsToolTipMinSceneLength").Replace("\\n", "\r\n");//Minimum Split Scene Length
            this.sensitivitySlider.ToolTip = VisionResources.Strings.GetString("idsToolTipSensitivity").Replace("\\n", "\r\n");//Sensitivity

        }

        /// <summary>
        /// Runs only after detection has finished. It repeats the ongoing query with the current
        /// parameters, so Clips is overwritten even when the call reports it is not complete. The
        /// count is updated only when the call completes and returns clips, using the same
        /// leading-span rule as the timer tick.
        /// </summary>
        private void UpdateScanResult()
        {
            if (!_isFinished)
            {
                return;
            }

            double ratio = 0;
            bool isCompleted = false;
            Clips = ExpressFunc.DoDetection(ExtDetectionType.extdtSceneDetect, ExMediaDetectionOperation.EXTR_OngoingChanel, _fileName, _streamIndex,
                  _clipInfo, MinSceneLength, Sensitivity, ref ratio, ref isCompleted);

            if (isCompleted && Clips != null)
            {
                DetectResult = Clips.Count;
                if ((Clips.Count > 0) && (Clips[0].StartTime != 0))
                    DetectResult++;
            }
        }
    }
}
