/*
 * Base view model for one item in a detection result list, holding a file name, mark-in and
 * mark-out times, a selection flag and a thumbnail. LoadThumbnail asks FrameManager for the frame
 * at MarkIn, and the completion handler publishes it on the UI dispatcher. LoadedCommand and
 * UnLoadedCommand attach and detach a mouse handler on the item's view. That handler applies
 * click, Shift and Ctrl selection rules through the parent DetectViewModel. IsAd and MenuActions
 * are virtual defaults for subclasses.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using SelleVan.Assets;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager.Frame;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.EditingUI;

namespace SelleVan.EditingUI
{
  public class DetectItemViewModel : ViewModeBase
  {
    #region Member Variable
    private string _fileName = string.Empty;
    private bool _isSelected = false;
    private FrameSource _thumbnailSource = null;
    private long _markIn = 0;
    private long _markOut = 0;
    public const int ThumbnailWidth = 160;
    public const int ThumbnailHeight = 120;
    protected DetectViewModel _parentViewModel = null;
    #endregion

    #region Constructor
    public DetectItemViewModel(string fileName, DetectViewModel parentViewModel)
    {
      _fileName = fileName;
      _parentViewModel = parentViewModel;
     
    }
    #endregion

    #region Public Property
    public bool IsSeleted
    {
      get
      {
        return _isSelected;
      }
      set
      {
        _isSelected = value;      
        OnPropertyChanged("IsSeleted");
      }
    }
    public FrameSource ThumbnailSource
    {
      get 
      {
        return _thumbnailSource;
      }
      set 
      {
        _thumbnailSource = value;
        OnPropertyChanged("ThumbnailSource");
      }
    }

    public long MarkIn
    {
      get 
      {
        return _markIn;
      }
      set 
      {
        _markIn = value;
        OnPropertyChanged("MarkIn");
      }
    }

    public long MarkOut
    {
      get
      {
        return _markOut;
      }
      set
      {
        _markOut = value;
        OnPropertyChanged("MarkOut");
      }
    }

    /// <summary>
    /// Defaults to false and ignores assignments; subclasses override it.
    /// </summary>
    public virtual bool IsAd
    {
      get 
      {
        return false;
      }
      set {
      }
    }

    public virtual List<MenuItemSource> MenuActions
    {
      get 
      {
        return null;
      }
    }
    #endregion
    #region Public Method
    public void LoadThumbnail(int width, int height)
    {
      System.Drawing.Size actualSize = new System.Drawing.Size(width, height);
      // The frame is taken at MarkIn, with both sizes set to width by height.
      AssetFrame currentFrame = new AssetFrame(_markIn, actualSize, actualSize);
      currentFrame.RetrieveCompleted += OnRetrieveCompleted;
      currentFrame.RetrieveFailed += OnRetrieveFailed;

      FrameGrabber videoGrabber = new MediaFileGrabber(_fileName, 0, -1);
      videoGrabber.IsSkipBlackFrame = true;
      FrameManager.Instance.RetrieveFrame(videoGrabber, currentFrame);
    }

    protected virtual void OnRetrieveCompleted(object sender, EventArgs e)
    {
      AssetFrame frame = sender as AssetFrame;
      if (frame != null)
      {
        // Both handlers are removed on either outcome, so the frame's events no longer reference
        // this item.
        frame.RetrieveCompleted -= OnRetrieveCompleted;
        frame.RetrieveFailed -= OnRetrieveFailed;
      }
      if (frame != null && frame.FrameSource != null && Application.Current != null)
      {
        // The bound property is set through the application dispatcher, and nothing is set when
        // the frame, its source or Application.Current is null.
        Application.Current.Dispatcher.TryBeginInvoke(new Action(()=>
          {
            ThumbnailSource = frame.FrameSource;
          }));
      }
    }

    protected void OnRetrieveFailed(object sender, EventArgs e)
    {
      AssetFrame frame = sender as AssetFrame;
      if (frame != null)
      {
        frame.RetrieveCompleted -= OnRetrieveCompleted;
        frame.RetrieveFailed -= OnRetrieveFailed;
      }
    }   
    #endregion


    #region Commands
    public ICommand LoadedCommand
    {
      get 
      {
        // Each get returns a new command instance.
        return new DelegateCommand<object>(OnLoaded);
      }
    }

    public ICommand UnLoadedCommand
    {
      get 
      {
        return new DelegateCommand<object>(OnUnLoaded);
      }
    }

    private void OnLoaded(object sender)
    {
      FrameworkElement view = sender as FrameworkElement;
      if (view != null)
      {
        view.MouseLeftButtonDown += View_MouseLeftButtonDown;
      }
    }

    private void OnUnLoaded(object sender)
    {
      FrameworkElement view = sender as FrameworkElement;
      if (view != null)
      {
        view.MouseLeftButtonDown -= View_MouseLeftButtonDown;
      }
    }

    internal void View_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // In single-select mode, a click on an item already selected does nothing, and any other
      // click goes to SelectedAdItemChanged.
      if (IsSeleted && !_parentViewModel.CanMultiSelect)
      {
        return;
      }
      if (!_parentViewModel.CanMultiSelect)
      {
        _parentViewModel.SelectedAdItemChanged(this); 
        return;
      }
      // In multi-select mode, a plain click replaces the selection. Shift is tested before
      // Control, so Shift+Ctrl acts as a Shift selection.
      if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == 0)
      {
        _parentViewModel.SelectedAdItemChanged(this);        
      }
      else if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
      {
        _parentViewModel.ShiftSelectItem(this);        
      }
      else if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
      {
        if (!IsSeleted)
        {
          _parentViewModel.AddSelectedItem(this);          
        }
        else
        {
          // Ctrl-click deselects only while more than one item is selected, so the last selected
          // item cannot be cleared this way.
          if (_parentViewModel.GetSelectedCount() > 1)
          {
            IsSeleted = false;
          }          
        }
      }
    }
    #endregion
  }
}
