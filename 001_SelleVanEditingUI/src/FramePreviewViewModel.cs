/*
 * Drives three media previews, left, right and single, for the editing view, each paired with a
 * PlayerControl that is held only weakly. Each preview's playback events go to its own handler,
 * which updates that pane's control: Load redraws the image, Play hands over the PresentHelper,
 * and Stop or Pause clears it. UpdatePreview picks a pane by type. When the pane is shown it
 * queues a Load on the dispatcher and sets the caption, then applies the visibility and recomputes
 * IsEditingPreviewVisible from all three panes. HandleEditingToolChanged and ReloadAll reload
 * panes with no file, and Dispose unsubscribes and releases the previews.
 */
using System;
using SelleVan.Movie.Interface;
using SelleVan.Common;
using System.Windows;
using SelleVan.Preview.Interface;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Immutable bundle of the six arguments of UpdatePreview, so a caller can pass them as one
    /// object; UpdatePreview(UpdateFramePreviewItem) unpacks it field by field and ignores a null
    /// item.
    /// </summary>
    public class UpdateFramePreviewItem
    {
        public UpdateFramePreviewItem(FramePreviewType type, Visibility visible, string fullName, string name, long startFrame, double speedRatio)
        {
            Type = type;
            Visibility = visible;
            FullName = fullName;
            Name = name;
            StartFrame = startFrame;
            SpeedRatio = speedRatio;
        }

        public FramePreviewType Type { get; private set; }
        public Visibility Visibility { get; private set; }
        public string FullName { get; private set; }
        public string Name { get; private set; }
        public long StartFrame { get; private set; }
        public double SpeedRatio { get; private set; }
    }

    /// <summary>
    /// Constructed with its PreviewViewModel as tree parent, which DoubleFrameHeight and
    /// SingleFrameHeight then reach through FindParent.
    /// </summary>
    public class FramePreviewViewModel : TreeViewItemViewModel
    {
        /// <summary>
        /// Derived flag: true while at least one of the three pane visibilities is Visible, and
        /// written only by UpdateFramePreviewVisibility.
        /// </summary>
        private bool _isEditingPreviewVisible;
        private Visibility _leftFrameVisibility;
        private Visibility _rightFrameVisibility;
        private Visibility _singleFrameVisibility;

        /// <summary>
        /// Created in the constructor and nulled in Dispose; each UpdateXPreview method creates its
        /// preview again and re-subscribes its handler if the field is null.
        /// </summary>
        private SelleVan.Editing.MediaFilePreview _leftFramePreview;
        private SelleVan.Editing.MediaFilePreview _rightFramePreview;
        private SelleVan.Editing.MediaFilePreview _singleFramePreview;
        private string _leftPreviewCaption;
        private string _rightPreviewCaption;

        /// <summary>
        /// Weak references, so this view model does not keep a control alive; a getter returns null
        /// when the reference was never set, was cleared, or its target was collected, which is why
        /// every playback handler checks for null.
        /// </summary>
        private WeakReference _leftFramePriviewWindow;
        private WeakReference _rightFramePriviewWindow;
        private WeakReference _singleFramePriviewWindow;

        public SelleVan.Editing.MediaFilePreview LeftFramePreview
        {
            get { return _leftFramePreview; }
        }

        public SelleVan.Editing.MediaFilePreview RightFramePreview
        {
            get { return _rightFramePreview; }
        }

        public SelleVan.Editing.MediaFilePreview SingleFramePreview
        {
            get { return _singleFramePreview; }
        }

        /// <summary>
        /// Every pane starts hidden with an empty caption; each preview is built with false and the
        /// configured render mode and subscribed to its own handler before any Load can be issued.
        /// </summary>
        public FramePreviewViewModel(PreviewViewModel vm)
            : base(vm)
        {
            _isEditingPreviewVisible = false;
            _leftFrameVisibility = Visibility.Hidden;
            _rightFrameVisibility = Visibility.Hidden;
            _singleFrameVisibility = Visibility.Hidden;
            _leftPreviewCaption = string.Empty;
            _rightPreviewCaption = string.Empty;

            _leftFramePreview = new SelleVan.Editing.MediaFilePreview(false, EditingSolution.Configuration.Preview.RenderMode);
            _leftFramePreview.PlaybackEventChanged += new EventHandler<PlaybackEventArgs>(_leftFramePreview_PlaybackEventHandler);


            _rightFramePreview = new SelleVan.Editing.MediaFilePreview(false, EditingSolution.Configuration.Preview.RenderMode);
            _rightFramePreview.PlaybackEventChanged += new EventHandler<PlaybackEventArgs>(_rightFramePreview_PlaybackEventHandler);

            _singleFramePreview = new SelleVan.Editing.MediaFilePreview(false, EditingSolution.Configuration.Preview.RenderMode);
            _singleFramePreview.PlaybackEventChanged += new EventHandler<PlaybackEventArgs>(_singleFramePreview_PlaybackEventHandler);
        }

        /// <summary>
        /// Forwards playback events of the single preview to SingleFramePreviewWindow; events that
        /// arrive while no window is attached, and events other than Load, Play, Stop and Pause,
        /// are dropped.
        /// </summary>
        void _singleFramePreview_PlaybackEventHandler(object sender, PlaybackEventArgs e)
        {
            switch (e.Event)
            {
                case PlaybackEvent.Load:

                    if (null != SingleFramePreviewWindow)
                    {
                        // After a load the control is told to redraw its video image.
                        SingleFramePreviewWindow.InvalidateVideoImage();
                    }
                    break;
                case PlaybackEvent.Play:
                    if (null != SingleFramePreviewWindow)
                    {
                        // e.Data is cast directly, so a Play event must carry a PresentHelper or
                        // null; the control keeps it until Stop or Pause clears it.
                        SingleFramePreviewWindow.PresentHelper = (PresentHelper)e.Data;
                    }
                    break;

                case PlaybackEvent.Stop:
                case PlaybackEvent.Pause:
                    if (null != SingleFramePreviewWindow)
                    {
                        SingleFramePreviewWindow.PresentHelper = null;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Same routing as the single-frame handler, applied to the right preview and
        /// RightFramePreviewWindow.
        /// </summary>
        void _rightFramePreview_PlaybackEventHandler(object sender, PlaybackEventArgs e)
        {
            switch (e.Event)
            {
                case PlaybackEvent.Load:

                    if (null != RightFramePreviewWindow)
                    {
                        RightFramePreviewWindow.InvalidateVideoImage();
                    }
                    break;
                case PlaybackEvent.Play:
                    if (null != RightFramePreviewWindow)
                    {
                        RightFramePreviewWindow.PresentHelper = (PresentHelper)e.Data;
                    }
                    break;

                case PlaybackEvent.Stop:
                case PlaybackEvent.Pause:
                    if (null != RightFramePreviewWindow)
                    {
                        RightFramePreviewWindow.PresentHelper = null;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Same routing as the single-frame handler, applied to the left preview and
        /// LeftFramePreviewWindow.
        /// </summary>
        void _leftFramePreview_PlaybackEventHandler(object sender, PlaybackEventArgs e)
        {
            switch (e.Event)
            {
                case PlaybackEvent.Load:

                    if (null != LeftFramePreviewWindow)
                    {
                        LeftFramePreviewWindow.InvalidateVideoImage();
                    }
                    break;
                case PlaybackEvent.Play:
                    if (null != LeftFramePreviewWindow)
                    {
                        LeftFramePreviewWindow.PresentHelper = (PresentHelper)e.Data;
                    }
                    break;

                case PlaybackEvent.Stop:
                case PlaybackEvent.Pause:
                    if (null != LeftFramePreviewWindow)
                    {
                        LeftFramePreviewWindow.PresentHelper = null;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Unsubscribes before disposing so the disposed preview no longer holds this view model
        /// through its event. Nulling the fields makes ReloadAll and HandleEditingToolChanged skip
        /// them and lets UpdateXPreview recreate them. The base Dispose then drops the tree parent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_leftFramePreview != null)
                {
                    _leftFramePreview.PlaybackEventChanged -= _leftFramePreview_PlaybackEventHandler;
                    _leftFramePreview.Dispose();
                    _leftFramePreview = null;
                }

                if (_rightFramePreview != null)
                {
                    _rightFramePreview.PlaybackEventChanged -= _rightFramePreview_PlaybackEventHandler;
                    _rightFramePreview.Dispose();
                    _rightFramePreview = null;
                }

                if(_singleFramePreview != null)
                {
                    _singleFramePreview.PlaybackEventChanged -= _singleFramePreview_PlaybackEventHandler;
                    _singleFramePreview.Dispose();
                    _singleFramePreview = null;
                }
                _leftFramePriviewWindow = null;
                _rightFramePriviewWindow = null;
                _singleFramePriviewWindow = null;
            }
            base.Dispose(disposing);
        }

        public PlayerControl LeftFramePreviewWindow
        {
            get
            {
                return null == _leftFramePriviewWindow || !_leftFramePriviewWindow.IsAlive ? null : _leftFramePriviewWindow.Target as PlayerControl;
            }
            set
            {
                // Assigning null clears the field instead of wrapping null in a WeakReference.
                if (value == null)
                    _leftFramePriviewWindow = null;
                else
                    _leftFramePriviewWindow = new WeakReference(value);
            }
        }

        public PlayerControl RightFramePreviewWindow
        {
            get
            {
                return null == _rightFramePriviewWindow || !_rightFramePriviewWindow.IsAlive ? null : _rightFramePriviewWindow.Target as PlayerControl;
            }
            set
            {
                if (value == null)
                    _rightFramePriviewWindow = null;
                else
                    _rightFramePriviewWindow = new WeakReference(value);
            }
        }

        public PlayerControl SingleFramePreviewWindow
        {
            get
            {
                return null == _singleFramePriviewWindow || !_singleFramePriviewWindow.IsAlive ? null : _singleFramePriviewWindow.Target as PlayerControl;
            }
            set
            {
                if (value == null)
                    _singleFramePriviewWindow = null;
                else
                    _singleFramePriviewWindow = new WeakReference(value);
            }
        }

        /// <summary>
        /// Raises the change only on a real change; bindings can use it to show or hide the whole
        /// preview area.
        /// </summary>
        public bool IsEditingPreviewVisible
        {
            get { return _isEditingPreviewVisible; }
            set
            {
                if (_isEditingPreviewVisible != value)
                {
                    _isEditingPreviewVisible = value;
                    OnPropertyChanged("IsEditingPreviewVisible");
                }
            }
        }

        /// <summary>
        /// Takes whatever visibility UpdateLeftPreview receives, Hidden and Collapsed included, and
        /// notifies only on change.
        /// </summary>
        public Visibility LeftFrameVisibility
        {
            get { return _leftFrameVisibility; }
            set
            {
                if (_leftFrameVisibility != value)
                {
                    _leftFrameVisibility = value;
                    OnPropertyChanged("LeftFrameVisibility");
                }
            }
        }

        public Visibility RightFrameVisibility
        {
            get { return _rightFrameVisibility; }
            set
            {
                if (_rightFrameVisibility != value)
                {
                    _rightFrameVisibility = value;
                    OnPropertyChanged("RightFrameVisibility");
                }
            }
        }

        public Visibility SingleFrameVisibility
        {
            get { return _singleFrameVisibility; }
            set
            {
                if (_singleFrameVisibility != value)
                {
                    _singleFrameVisibility = value;
                    OnPropertyChanged("SingleFrameVisibility");
                }
            }
        }

        public string LeftPreviewCaption
        {
            get { return _leftPreviewCaption; }
            set
            {
                // Compared with Equals against the current caption, so repeating the same name
                // raises nothing; only UpdateLeftPreview sets it, and only when showing the pane.
                if (false == _leftPreviewCaption.Equals(value))
                {
                    _leftPreviewCaption = value;
                    OnPropertyChanged("LeftPreviewCaption");
                }
            }
        }

        public string RightPreviewCaption
        {
            get { return _rightPreviewCaption; }
            set
            {
                if (false == _rightPreviewCaption.Equals(value))
                {
                    _rightPreviewCaption = value;
                    OnPropertyChanged("RightPreviewCaption");
                }
            }
        }

        /// <summary>
        /// Half of FramePreviewHeight taken from the nearest PreviewViewModel ancestor: a height of
        /// 240 gives 120 here and 240 from SingleFrameHeight. The item must sit under such an
        /// ancestor, since the FindParent result is used unchecked.
        /// </summary>
        public double DoubleFrameHeight
        {
            get
            {
                PreviewViewModel parent = this.FindParent<PreviewViewModel>();
                return parent.EventHelper.FramePreviewHeight / 2;
            }
        }

        public double SingleFrameHeight
        {
            get
            {
                PreviewViewModel parent = this.FindParent<PreviewViewModel>();
                return parent.EventHelper.FramePreviewHeight;
            }
        }

        /// <summary>
        /// Loads each existing preview with no file, frame 0 and speed ratio 1.0 at the current
        /// frame rate and aspect. This is the same reset call HandleEditingToolChanged uses, and it
        /// runs at once rather than being queued like the loads in UpdateXPreview.
        /// </summary>
        public void ReloadAll()
        {
            if (null != _leftFramePreview)
            {
                _leftFramePreview.Load(null, 0, FrameRate, AspectRatio.Width, AspectRatio.Height, 1.0);
            }

            if (null != _rightFramePreview)
            {
                _rightFramePreview.Load(null, 0, FrameRate, AspectRatio.Width, AspectRatio.Height, 1.0);
            }

            if (null != _singleFramePreview)
            {
                _singleFramePreview.Load(null, 0, FrameRate, AspectRatio.Width, AspectRatio.Height, 1.0);
            }
        }

        #region Movie Settings

        /// <summary>
        /// Read from the current solution settings on every access, so a changed frame rate reaches
        /// the next Load.
        /// </summary>
        private double FrameRate
        {
            get
            {
                return EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
            }
        }

        /// <summary>
        /// Maps the aspect setting to a width and height pair: 4 by 3 by default, 16 by 9, 221 by
        /// 100, and otherwise the configured resolution itself. For example, a 1920x1080 resolution
        /// with none of the three flags set gives 1920 and 1080. The property is rebuilt on each
        /// access, so each Load call reads it twice, once for Width and once for Height.
        /// </summary>
        private VMDResolution AspectRatio
        {
            get
            {
                VMDAspectRatio aspectRatio = EditingViewSolution.Current.Setting.AspectRatio;
                VMDResolution resolution = EditingViewSolution.Current.Setting.Resolution;

                // 4 by 3 is the starting value, so an Is4x3 setting bypasses the inner checks
                // entirely.
                int ar_width = 4;
                int ar_height = 3;

                if (!aspectRatio.Is4x3)
                {
                    if (aspectRatio.Is16x9)
                    {
                        ar_width = 16;
                        ar_height = 9;
                    }
                    else if (aspectRatio.Is221x100)
                    {
                        ar_width = 221;
                        ar_height = 100;
                    }
                    else
                    {
                        ar_width = resolution.Width;
                        ar_height = resolution.Height;
                    }
                }

                return VMDResolution.FromInt(ar_width, ar_height);
            }
        }

        #endregion

        #region Update Frame Preview

        /// <summary>
        /// Called after any pane changes. Example: left Visible with right and single Hidden gives
        /// true; hiding the left pane afterwards gives false.
        /// </summary>
        private void UpdateFramePreviewVisibility()
        {
            IsEditingPreviewVisible = 
                LeftFrameVisibility == Visibility.Visible ||
                RightFrameVisibility == Visibility.Visible ||
                SingleFrameVisibility == Visibility.Visible;
        }

        /// <summary>
        /// Only a Visible request loads media and sets the caption. Hidden or Collapsed leave the
        /// loaded file and caption as they were and change only the visibility and the combined
        /// flag.
        /// </summary>
        private void UpdateLeftPreview(Visibility visibility, string fullname, string name, long startFrame, double speedRatio)
        {
            Action action = null;

            if (_leftFramePreview == null)
            {
                _leftFramePreview = new SelleVan.Editing.MediaFilePreview(false, EditingSolution.Configuration.Preview.RenderMode);
                _leftFramePreview.PlaybackEventChanged += new EventHandler<PlaybackEventArgs>(_leftFramePreview_PlaybackEventHandler);
            }

            if (Visibility.Visible == visibility)
            {
                // Queued at Background priority, so the Load runs after the caption and visibility
                // changes below and after higher-priority dispatcher work. FrameRate, AspectRatio
                // and the _leftFramePreview field are read when the action runs, not when it is
                // queued.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, action = () =>
                {
                    _leftFramePreview.Load(fullname, startFrame, FrameRate, AspectRatio.Width, AspectRatio.Height, speedRatio);
                });
                LeftPreviewCaption = name;
            }

            LeftFrameVisibility = visibility;
            UpdateFramePreviewVisibility();
        }

        /// <summary>
        /// Same steps as UpdateLeftPreview, applied to the right preview and RightPreviewCaption.
        /// </summary>
        private void UpdateRightPreview(Visibility visibility, string fullname, string name, long startFrame, double speedRatio)
        {
            Action action = null;

            if (_rightFramePreview == null)
            {
                _rightFramePreview = new SelleVan.Editing.MediaFilePreview(false, EditingSolution.Configuration.Preview.RenderMode);
                _rightFramePreview.PlaybackEventChanged += new EventHandler<PlaybackEventArgs>(_rightFramePreview_PlaybackEventHandler);
            }

            if (Visibility.Visible == visibility)
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, action = ()=>
                {
                    _rightFramePreview.Load(fullname, startFrame, FrameRate, AspectRatio.Width, AspectRatio.Height, speedRatio);
                });
                RightPreviewCaption = name;
            }

            RightFrameVisibility = visibility;
            UpdateFramePreviewVisibility();
        }

        /// <summary>
        /// Same steps as UpdateLeftPreview but sets no caption, because this class keeps no caption
        /// for the single pane.
        /// </summary>
        private void UpdateSinglePreview(Visibility visibility, string fullname, string name, long startFrame, double speedRatio)
        {
            Action action = null;
            if (_singleFramePreview == null)
            {
                _singleFramePreview = new SelleVan.Editing.MediaFilePreview(false, EditingSolution.Configuration.Preview.RenderMode);
                _singleFramePreview.PlaybackEventChanged += new EventHandler<PlaybackEventArgs>(_singleFramePreview_PlaybackEventHandler);
            }

            if (Visibility.Visible == visibility)
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, action = () =>
                {
                    _singleFramePreview.Load(fullname, startFrame, FrameRate, AspectRatio.Width, AspectRatio.Height, speedRatio);
                });
            }

            SingleFrameVisibility = visibility;
            UpdateFramePreviewVisibility();
        }

        /// <summary>
        /// Calls StartBR on BGRendering before a pane is shown, but not when a pane is only hidden,
        /// then dispatches by type. A type other than the three listed changes nothing.
        /// </summary>
        public void UpdatePreview(FramePreviewType type, Visibility visibility, string fullname, string name, long startFrame, double speedRatio)
        {
            if (Visibility.Visible == visibility)
            {
                EditingViewSolution.PreivewView.BGRendering.StartBR();
            }

            switch (type)
            {
                case FramePreviewType.LeftFrame:
                    UpdateLeftPreview(visibility, fullname, name, startFrame, speedRatio);
                    break;
                    
                case FramePreviewType.RightFrame:
                    UpdateRightPreview(visibility, fullname, name, startFrame, speedRatio);
                    break;

                case FramePreviewType.Single:
                    UpdateSinglePreview(visibility, fullname, name, startFrame, speedRatio);
                    break;
            }
        }

        public void UpdatePreview(UpdateFramePreviewItem item)
        {
            if (item == null)
                return;

            UpdatePreview(item.Type, item.Visibility, item.FullName, item.Name, item.StartFrame, item.SpeedRatio);
        }

        /// <summary>
        /// Resets panes when an editing mode is left, treating EditToolType as bit flags; equal
        /// values return at once. Example: SplitVideo to TextAnimation resets left and right only;
        /// SplitVideo|AudioEffect to AudioEffect resets nothing, because the new value still has
        /// one of the two flags.
        /// </summary>
        internal void HandleEditingToolChanged(EditToolType oldValue, EditToolType newValue)
        {
            if (newValue == oldValue)
                return;

            #region Split/Audio Editing tool

            EditToolType splitOrAudioEditingTool = EditToolType.SplitVideo | EditToolType.AudioEffect;

            if( ((oldValue & splitOrAudioEditingTool) != EditToolType.None)
                && ((newValue & splitOrAudioEditingTool) == EditToolType.None))
            {
                #region Reset Frame Preview

                // The reset reloads with no file and leaves pane visibility and captions as they
                // are.
                if (null != _leftFramePreview)
                {
                    _leftFramePreview.Load(null, 0, FrameRate, AspectRatio.Width, AspectRatio.Height, 1.0);
                }

                if (null != _rightFramePreview)
                {
                    _rightFramePreview.Load(null, 0, FrameRate, AspectRatio.Width, AspectRatio.Height, 1.0);
                }

                #endregion
            }

            #endregion

            #region Text Animation Editing tool

            EditToolType textAinmationEdittingTool = EditToolType.TextAnimation;
            // The single pane is reset only when TextAnimation was set before and is cleared now.
            if(((oldValue & textAinmationEdittingTool) != EditToolType.None)
                && ((newValue & textAinmationEdittingTool) == EditToolType.None))
            {
                if (null != _singleFramePreview)
                {
                    _singleFramePreview.Load(null, 0, FrameRate, AspectRatio.Width, AspectRatio.Height, 1.0);
                }
            }

            #endregion
        }

        #endregion
    }
}
