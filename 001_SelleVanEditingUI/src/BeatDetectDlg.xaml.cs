/*
 * Runs beat detection on a media stream through ExpressFunc.DoBeatDetection and shows its
 * progress, time left and marker count in a BeatDetectViewModel. Opening the dialog sends
 * Do_Detection, and a 0.4-second DispatcherTimer then polls Get_Progress until the engine reports
 * completion. The result area is then shown and the view model rebuilds the item's markers. The
 * last file name and clip range sit in static fields shared by every instance, so reopening on the
 * same file and range shows the earlier result without detecting again. Unloading while detection
 * runs sends Do_Cancel and clears that cache.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager.Frame;
using SelleVan.Common;
using static SelleVan.Common.AMCMethods;
using SelleVan.Editing;
using SelleVan.NVResources;
using System.IO;
using System.Windows.Threading;

namespace SelleVan.EditingUI
{
  /// <summary>
  /// Interaction logic for BeatDetectDlg.xaml
  /// </summary>
  public partial class BeatDetectDlg : Ellemex.Framework.UXLibrary.Controls.ToolWindow
  {
    #region Member Variable
    private int _streamIndex = -1;
    private DispatcherTimer _timer = null;
    private bool _isRunning = false;
    private bool _isFinished = false;
    private DateTime _startTime;
    /// <summary>
    /// Starts as the title string rather than a path, and is reset to it on cancel, which marks the
    /// cache as empty.
    /// </summary>
    private static string _fileName = Strings.EditingUIBeatDetectTitle;
    private static ClipInfo _clipInfo = new ClipInfo() { StartTime = 0, Duration = 0 };

    #endregion
    #region Internal Method
    private void SetupTimer()
    {
      _timer = new DispatcherTimer();
      _timer.Interval = TimeSpan.FromSeconds(.4);
      StartTimer();
    }

    private void _timer_Tick(object sender, object e)
    {
      BeatDetectViewModel viewModel = this.DataContext as BeatDetectViewModel;
      double percent = 0;
      bool finished = false;
      if (!viewModel.IsDetectFinish)
      {
        double sens = viewModel.RhythmSensitivity;
        // Maps the slider value to the engine threshold. For example, 75 gives
        // (25*0.02*0.3)+0.5=0.65, 100 gives 0.8, 25 gives 25*0.004+0.3=0.4 and 0 gives 0.3, so
        // values below 50 map to 0.3–0.5 and values above map to 0.5–0.8.
        if (sens > 50)
        {
          sens = ((sens - 50) * 0.02 * 0.3) + 0.5;
        }
        else if (sens < 50)
        {
          sens = (sens * 0.02 * 0.2) + 0.3;
        }
        else
        {
          sens = 0.5;
        }
        viewModel.Clips = ExpressFunc.DoBeatDetection(ExMediaDetectionOperation.Get_Progress, _fileName, _streamIndex, _clipInfo, sens, ref percent, ref finished);
      }
      if (finished || viewModel.IsDetectFinish)
      {
        // The first tick that sees the engine finish only sets progress to 100 and IsDetectFinish,
        // then returns; the next tick takes the branch below. On a cached open, IsDetectFinish is
        // already true, so the first tick goes straight there.
        if (!viewModel.IsDetectFinish)
        {
          viewModel.DetectProgress = 100;
          viewModel.IsDetectFinish = true;
          return;
        }
        if (viewModel.Clips != null)
        {
          viewModel.DetectMarksNum = string.Format(Strings.EditingUIBeatDetectAnalyzedMarkers, viewModel.Clips.Count);
        }
        else
        {
          viewModel.DetectMarksNum = string.Format(Strings.EditingUIBeatDetectAnalyzedMarkers, 0);
        }
        StopTimer();
        _isFinished = true;
        OKButton.Visibility = Visibility.Visible;
        viewModel.BeatDetectTitle = Strings.EditingUIBeatDetectTitle;
        _isRunning = false;
        rhythmProgressArea.Visibility = Visibility.Hidden;
        rhythmResultArea.Visibility = Visibility.Visible;
        
        // Recomputes Clips and the markers at the current sensitivity; on the cached path Clips
        // was never fetched by this dialog.
        viewModel.UpdateBeatMarker();
      }
      else
      {
        viewModel.DetectProgress = percent * 100;
        viewModel.BeatDetectTitle = Strings.EditingUIBeatDetectTitle;
        if (viewModel.DetectProgress > 1)
        {
          // Time left is the elapsed time scaled by the share still to do, plus one second. For
          // example, 20 s elapsed at 25% gives 20*75/25=60 s, plus 1 s, which is 61 s, shown as 1
          // minute 1 second.
          TimeSpan timeA = TimeSpan.FromTicks(10000000 + (long)((DateTime.Now.Subtract(_startTime).Ticks) * ((100 - viewModel.DetectProgress) / viewModel.DetectProgress)));
          //left x minutes and x seconds.
          if (timeA.Minutes == 0)
          {
            // Under a minute, the format is cut to start at its "{1" placeholder so only the
            // seconds part is shown.
            string secondsFormat = Strings.EditingUIBeatDetectTimeRemain.Substring(Strings.EditingUIBeatDetectTimeRemain.IndexOf("{1"));
            viewModel.BeatDetectTimeRemain = string.Format(secondsFormat, timeA.Minutes, timeA.Seconds);
          }
          else
          {
            viewModel.BeatDetectTimeRemain = string.Format(Strings.EditingUIBeatDetectTimeRemain, timeA.Minutes, timeA.Seconds);
          }
          
        }
      }     
    }

    private void StartTimer()
    {
      BeatDetectViewModel viewModel = this.DataContext as BeatDetectViewModel;
      viewModel.BeatDetectStatus = Strings.EditingUIBeatDetectRunning;
      viewModel.FileName = Path.GetFileName(_fileName);
      _timer.Tick += new EventHandler(_timer_Tick);
      _timer.Start();
    }

    private void StopTimer()
    {
      _timer.Stop();
      _timer.Tick -= new EventHandler(_timer_Tick);
    }
    #endregion

    #region Constructor
    public BeatDetectDlg(string fileName, int streamIndex, ClipInfo itemInfo, BeatDetectViewModel viewModel)
    {
      // Same file, start and duration as the last detection means the engine's result is reused.
      // Otherwise sensitivity resets to 50; its setter's UpdateBeatMarker does nothing yet because
      // IsDetectFinish is false.
      if (_fileName.Equals(fileName) && _clipInfo.StartTime == itemInfo.StartTime && _clipInfo.Duration == itemInfo.Duration)
      {
        _isFinished = true;
        viewModel.DetectProgress = 100;
        viewModel.IsDetectFinish = true;
      }
      else
      {
        viewModel.RhythmSensitivity = 50;
      }
      _fileName = fileName;
      _streamIndex = streamIndex;
      _clipInfo = itemInfo;
      this.DataContext = viewModel;      
      InitializeComponent();
      this.Owner = AppSolution.MainWindow;      
    }    

    #endregion

    #region Internal Event Handler
    private void BeatDetectDlg_Loader(object sender, RoutedEventArgs e)
    {
      // On a cached result the timer still starts, and its first tick fills in the count and
      // markers. Otherwise OKButton_Click with null arguments starts detection at once.
      if (_isFinished)
      {
        rhythmProgressArea.Visibility = Visibility.Hidden;
        rhythmResultArea.Visibility = Visibility.Visible;
        SetupTimer();
      }
      else
      {
        OKButton_Click(null, null);
      }
      // The keep-manually option appears only if the item already has manually added markers.
      if ((this.DataContext as BeatDetectViewModel).CurrentItem.BeatMarkerManager.ContainManuallyMarker())
      {
        KeepManually.Visibility = Visibility.Visible;
      }
    }

    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
      // OK both starts and closes: once finished it closes with DialogResult true and sets Closed,
      // and before that it starts detection.
      if (_isFinished)
      {
        this.DialogResult = true;
        (this.DataContext as BeatDetectViewModel).Closed = true;
        this.Close();
        
        return;
      }
    
      _startTime = DateTime.Now;
      BeatDetectViewModel viewModel = this.DataContext as BeatDetectViewModel;
      double percent = 0;
      bool finished = false;
      double sens = viewModel.RhythmSensitivity;
      // The start call uses a coarse 0.8, 0.3 or 0.5, unlike the finer mapping used while polling.
      if (sens > 50)
      {
        sens = 0.8;
      }
      else if (sens < 50)
      {
        sens = 0.3;
      }
      else
      {
        sens = 0.5;
      }
      ExpressFunc.DoBeatDetection(ExMediaDetectionOperation.Do_Detection, _fileName, _streamIndex, _clipInfo, sens, ref percent, ref finished);
      SetupTimer();
      _isRunning = true;
    }

    private void Slider_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      (this.DataContext as BeatDetectViewModel).IsSliderMouseDown = true;
      RhythmSensitivitySlider.IsSnapToTickEnabled = true;
    }

    private void Slider_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      (this.DataContext as BeatDetectViewModel).IsSliderMouseDown = false;
      RhythmSensitivitySlider.IsSnapToTickEnabled = false;
    }

    private void BeatDetectDlg_Unloaded(object sender, RoutedEventArgs e)
    {
      if (_timer != null && _timer.IsEnabled)
      {
        StopTimer();
      }
      // An unfinished detection is cancelled and the static cache reset, so the next open detects
      // again; a finished one keeps the cache for reuse.
      if (_isRunning)
      {
        double percent = 0;
        bool finished = false;
        ExpressFunc.DoBeatDetection(ExMediaDetectionOperation.Do_Cancel, _fileName, _streamIndex, _clipInfo, 0, ref percent, ref finished);
        _fileName = Strings.EditingUIBeatDetectTitle;
        _clipInfo = new ClipInfo() { StartTime = 0, Duration = 0 };
      }
    }
    #endregion
  }
}
