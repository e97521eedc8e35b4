/*
 * Holds the state bound by the beat-detection dialog and turns detection results into beat markers
 * on an audio item. Changing RhythmSensitivity or IsKeepManually calls UpdateBeatMarker, which
 * does nothing until IsDetectFinish is set. Once detection has finished, that method fetches the
 * clips for the current sensitivity and clears the item's markers. It then restores the manual
 * markers fetched at construction, if IsKeepManually is on, and adds one marker per clip.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SelleVan.Common;
using SelleVan.NVResources;
using SelleVan.Editing;
using static SelleVan.Common.AMCMethods;

namespace SelleVan.EditingUI
{
  public class BeatDetectViewModel : ViewModeBase
  {
    #region Member Variable
    private bool _isDetectFinish = false;
    private string _detectMarksNum;
    private double _detectProgress = 0;
    private bool _isUseTransition = false;
    private bool _isKeepManually = false;
    private Collection<ClipInfo> _clips = null;
    private string _beatDetectTitle = Strings.EditingUIBeatDetectTitle;
    private string _beatDetectStatus = string.Empty;
    private string _fileName = string.Empty;
    private string _beatDetectTimeRemain = string.Empty;
    private double _rhythmSensitivity = 50;
    private List<Marker> _manuallyMarkers = null;
    private bool _isSliderMouseDown = false;
    private AudioItem _currentItem = null;
    private bool _cloesed = false;
    /// <summary>
    /// Subtracted from every clip start before conversion to frames, and used as the start of the
    /// query clip in UpdateBeatMarker.
    /// </summary>
    private long _startTime = 0;
    #endregion

    #region Constructor
    public BeatDetectViewModel(bool isUseTransition,bool isKeepManually, double sensitivity, AudioItem item,long startTime)
    {
      MarkerChanged = false;
      _isUseTransition = isUseTransition;
      _isKeepManually = isKeepManually;
      _rhythmSensitivity = sensitivity;
      _currentItem = item;
      _startTime = startTime;
      // Manual markers are fetched once here, before UpdateBeatMarker clears the item's markers,
      // so they can be added back later.
      if (_currentItem.BeatMarkerManager.ContainManuallyMarker())
      {
        _manuallyMarkers = _currentItem.BeatMarkerManager.GetManuallyMarkers();
      }      
    }
    #endregion

    #region Publich Property
    public bool MarkerChanged
    {
      get;
      set;
    }

    public bool Closed
    {
      get
      {
        return _cloesed;
      }
      set
      {
        _cloesed = value;
      }
    }

    public bool IsSliderMouseDown
    {
      get 
      {
        return _isSliderMouseDown;
      }
      set 
      {
        _isSliderMouseDown = value;
      }
    }

    public Collection<ClipInfo> Clips
    {
      get
      {
        return _clips;
      }
      set
      {
        _clips = value;
      }
    }

    public string BeatDetectTitle
    {
      get 
      {
        return _beatDetectTitle;
      }
      set 
      {
        _beatDetectTitle = value;
        OnPropertyChanged("BeatDetectTitle");
      }
    }

    public string BeatDetectStatus
    {
      get 
      {
        return _beatDetectStatus;
      }
      set 
      {
        _beatDetectStatus = value;
        OnPropertyChanged("BeatDetectStatus");
      }
    }

    public string FileName
    {
      get 
      {
        return _fileName;
      }
      set 
      {
        _fileName = value;
        OnPropertyChanged("FileName");
      }
    }

    public string BeatDetectTimeRemain
    {
      get 
      {
        return _beatDetectTimeRemain;
      }
      set 
      {
        _beatDetectTimeRemain = value;
        OnPropertyChanged("BeatDetectTimeRemain");
      }
    }

    public double RhythmSensitivity
    {
      get
      {
        return _rhythmSensitivity;
      }
      set
      {
        _rhythmSensitivity = value;
        OnPropertyChanged("RhythmSensitivity");
        // Each sensitivity change queries the engine again and rebuilds the markers, but only once
        // detection has finished.
        UpdateBeatMarker();
      }
    }

    public bool IsDetectFinish
    {
      get 
      {
        return _isDetectFinish;
      }
      set 
      {
        _isDetectFinish = value;
        OnPropertyChanged("IsDetectFinish");
      }
    }

    public string DetectMarksNum
    {
      get 
      {
        return _detectMarksNum;
      }
      set 
      {
        _detectMarksNum = value;
        OnPropertyChanged("DetectMarksNum");
      }
    }

    public double DetectProgress
    {
      get 
      {
        return _detectProgress;
      }
      set 
      {
        _detectProgress = value;
        OnPropertyChanged("DetectProgress");
      }
    }

    public bool IsUseTransition
    {
      get 
      {
        return _isUseTransition;
      }
      set 
      {
        _isUseTransition = value;
        OnPropertyChanged("IsUseTransition");
      }
    }

    public bool IsKeepManually
    {
      get 
      {
        return _isKeepManually;
      }
      set 
      {
        _isKeepManually = value;
        OnPropertyChanged("IsKeepManually");
        // Toggling reruns UpdateBeatMarker so the manual markers are added back or left out.
        UpdateBeatMarker();
      }
    }

    public AudioItem CurrentItem
    {
      get 
      {
        return _currentItem;
      }
    }
    #endregion

    #region Public Method
    public void UpdateBeatMarker()
    {
      if (IsDetectFinish)
      {
        // Same mapping as the dialog's polling. For example, 60 gives (10*0.02*0.3)+0.5=0.56 and
        // 40 gives 40*0.004+0.3=0.46.
        double sens = _rhythmSensitivity;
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
        double percent = 0;
        bool finished = false;
        ClipInfo clip = new ClipInfo();
        clip.StartTime = _startTime;
        // Queries the finished result with an empty file name, stream 0 and a clip starting at
        // _startTime, not with the dialog's file and range.
        _clips = ExpressFunc.DoBeatDetection(ExMediaDetectionOperation.Get_Progress, string.Empty, 0, clip, sens, ref percent, ref finished);
        // A null result leaves DetectMarksNum unchanged and adds no beat markers.
        if (_clips != null)
        {
          DetectMarksNum = string.Format(Strings.EditingUIBeatDetectAnalyzedMarkers, _clips.Count);
        }
        // Every marker is removed first, so the item ends with only the kept manual markers plus
        // the new beat markers.
        _currentItem.BeatMarkerManager.RemoveAllEx();
        if (IsKeepManually && _manuallyMarkers != null)
        {
          _currentItem.BeatMarkerManager.AddRangeEx(_manuallyMarkers);
        }
        double rate = EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
        List<Marker> markers = new List<Marker>();
        if (_clips != null)
        {
          foreach (ClipInfo item in _clips)
          {
            // Each clip start, minus _startTime, becomes a frame count at the project frame rate,
            // so markers are relative to the item's start.
            markers.Add(new Marker(RefTime.DurationToFrameCount(item.StartTime - _startTime, rate)));
          }
        }
        _currentItem.BeatMarkerManager.AddRange(markers);
      }
    }
    #endregion     
  }
}
