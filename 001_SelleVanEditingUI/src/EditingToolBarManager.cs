/*
 * Puts six playback buttons (stop, previous edit, previous frame, play/pause, next frame, next
 * edit) on a window's taskbar thumbnail toolbar and keeps them bound to the preview commands. The
 * first AddButtons call renders each icon from a WPF resource, builds the CommandToolBarButton
 * wrappers and registers them with the taskbar. Later calls only make the buttons visible again
 * and reattach their commands, while RemoveButtons hides them and detaches. Between AddButtons and
 * RemoveButtons the manager listens for playback state changes and swaps the middle button between
 * play and pause. The add, remove, show, hide and playback handlers all do nothing when the
 * taskbar API reports the platform as unsupported.
 */
using System;
using System.Drawing;
using Microsoft.WindowsAPICodePack.Taskbar;
using SelleVan.Preview.Interface;
using SelleVan.Editing;
using SelleVan.NVResources;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Manage the addition/removal of the Taskbar buttools from the Editing window
    /// </summary>
    public sealed class EditingToolBarManager : IDisposable
    {
        private CommandToolBarButton _previousEditButton;
        private CommandToolBarButton _previousFrameButton;
        private CommandToolBarButton _stopButton;
        private CommandToolBarButton _playPauseButton;
        private CommandToolBarButton _nextFrameButton;
        private CommandToolBarButton _nextEditButton;
        private bool _disposed;
        /// <summary>
        /// Set once the buttons have been registered with the taskbar and never cleared, so later
        /// AddButtons calls reuse the same buttons.
        /// </summary>
        private bool _isAdded;

        /// <summary>
        /// The icons are static and shared by all instances, so each instance's first successful
        /// AddButtons replaces them.
        /// </summary>
        private static Icon _previousEditIcon;
        private static Icon _previousFrameIcon;
        private static Icon _playIcon;
        private static Icon _pauseIcon;
        private static Icon _stopIcon;
        private static Icon _nextEditIcon;
        private static Icon _nextFrameIcon;

        /// <summary>
        /// Default constructor
        /// </summary>
        public EditingToolBarManager()
        {
        }

        /// <summary>
        /// Handles playback state events. The button carries PauseCommand while playing and
        /// PlayCommand in every other state, each with a matching icon and tooltip.
        /// </summary>
        void OnPlaybackStatusChanged(PlaybackStateChangedEventArgs args)
        {
            if (TaskbarManager.IsPlatformSupported && _isAdded)
            {
                bool playing = args.State == Common.PlaybackState.Playing;
                var command = playing ? PreviewCommands.PauseCommand : PreviewCommands.PlayCommand;

                // Returning early avoids resetting the icon and tooltip when the same state
                // repeats, for example two Playing events in a row.
                if (_playPauseButton.Command == command) { return; }

                if (playing)
                {
                    _playPauseButton.Command = PreviewCommands.PauseCommand;
                    _playPauseButton.Icon = _pauseIcon;
                    _playPauseButton.ToolTip = Strings.EditingUIToolTipPause;
                }
                else
                {
                    _playPauseButton.Command = PreviewCommands.PlayCommand;
                    _playPauseButton.Icon = _playIcon;
                    _playPauseButton.ToolTip = Strings.EditingUIToolTipPlay;
                }
            }
        }

        /// <summary>
        /// The destructor
        /// </summary>
        ~EditingToolBarManager()
        {
            Dispose(false);
        }

        /// <summary>
        /// Update icons of Taskbar buttons
        /// </summary>
        /// <param name="element">Element containing resources for icons</param>
        private void UpdateIcons(FrameworkElement element)
        {
            // get icon stored in resources
            _previousEditIcon = CreateIcon(element.FindResource("PreviousEditIcon") as FrameworkElement);
            // FindResource throws when a key is missing, and AddButtons swallows that before
            // _isAdded is set. A resource that is not a FrameworkElement becomes null through the
            // as cast, and CreateIcon then returns a null icon.
            _previousFrameIcon = CreateIcon(element.FindResource("PreviousFrameIcon") as FrameworkElement);
            _stopIcon = CreateIcon(element.FindResource("StopIcon") as FrameworkElement);
            _playIcon = CreateIcon(element.FindResource("PlayIcon") as FrameworkElement);
            _pauseIcon = CreateIcon(element.FindResource("PauseIcon") as FrameworkElement);
            _nextFrameIcon = CreateIcon(element.FindResource("NextFrameIcon") as FrameworkElement);
            _nextEditIcon = CreateIcon(element.FindResource("NextEditIcon") as FrameworkElement);

            _previousEditButton = new CommandToolBarButton(_previousEditIcon,
                Strings.EditingUIToolTipPreviousEdit, PreviewCommands.JumpToPreviousCutCommand, null);
            // Both frame buttons share SeekFrameCommand and differ only in their boxed long
            // parameter: -1 here and 1 for the next-frame button. That value is what CanExecute
            // and Execute receive.
            _previousFrameButton = new CommandToolBarButton(_previousFrameIcon,
                Strings.EditingUIToolTipPreviousFrame, PreviewCommands.SeekFrameCommand, -1L);
            _nextEditButton = new CommandToolBarButton(_nextEditIcon,
                Strings.EditingUIToolTipNextEdit, PreviewCommands.JumpToNextCutCommand, null);
            _nextFrameButton = new CommandToolBarButton(_nextFrameIcon,
                Strings.EditingUIToolTipNextFrame, PreviewCommands.SeekFrameCommand, 1L);
            _stopButton = new CommandToolBarButton(_stopIcon, 
                Strings.EditingUIToolTipStop, PreviewCommands.StopCommand, null);
            // The button starts in the play state until OnPlaybackStatusChanged reports Playing.
            _playPauseButton = new CommandToolBarButton(_playIcon, 
                Strings.EditingUIToolTipPlay, PreviewCommands.PlayCommand, null);
        }

        /// <summary>
        /// Adds Taskbar buttons on Taskbar Thumbnail Taskbar
        /// </summary>
        /// <param name="element">Element containing resources of icons</param>
        /// <param name="handle">The handle of the Window where the buttons are added</param>
        public void AddButtons(FrameworkElement element, IntPtr handle)
        {
            try
            {
                if (!TaskbarManager.IsPlatformSupported) { return; }

                if (!_isAdded)
                {
                    // The buttons are created only on the first successful call, so they stay
                    // registered with the handle passed at that time.
                    UpdateIcons(element);

                    // Adds toolbar for playback
                    TaskbarManager.Instance.ThumbnailToolBars.AddButtons(handle,
                        _stopButton.Button, _previousEditButton.Button, _previousFrameButton.Button,
                        _playPauseButton.Button, _nextFrameButton.Button, _nextEditButton.Button);

                    _isAdded = true;
                }
                else
                {
                    ShowButtons();
                }

                // This subscribes on every call, including the show-again path, and RemoveButtons
                // unsubscribes, so adds and removes must be paired. Any exception in this block is
                // swallowed. A failed first add leaves _isAdded false, and the next call tries
                // again.
                EditingSolution.GetEvent<PlaybackStateChangedEvent>().Subscribe(OnPlaybackStatusChanged);
            }
            catch { }
        }

        /// <summary>
        /// Removes Taskbar buttons
        /// </summary>
        public void RemoveButtons()
        {
            // The buttons stay registered with the taskbar and are only hidden, so a later
            // AddButtons can show them again.
            if (!TaskbarManager.IsPlatformSupported || !_isAdded) { return; }

            EditingSolution.GetEvent<PlaybackStateChangedEvent>().Unsubscribe(OnPlaybackStatusChanged);

            HideButtons();
        }

        private void HideButtons()
        {
            try
            {
                // The previous-edit button's visibility serves as the flag for all six, because
                // HideButtons and ShowButtons always change them together.
                if (TaskbarManager.IsPlatformSupported &&
                    _isAdded &&
                    _previousEditButton.Button.Visible)
                {
                    _previousEditButton.Button.Visible = false;
                    _previousFrameButton.Button.Visible = false;
                    _stopButton.Button.Visible = false;
                    _playPauseButton.Button.Visible = false;
                    _nextFrameButton.Button.Visible = false;
                    _nextEditButton.Button.Visible = false;

                    // Detaching stops hidden buttons from reacting to CanExecuteChanged. The
                    // visibility checks make hide and show alternate, so detach and attach never
                    // run twice in a row.
                    _previousEditButton.DetachCommand();
                    _previousFrameButton.DetachCommand();
                    _stopButton.DetachCommand();
                    _playPauseButton.DetachCommand();
                    _nextFrameButton.DetachCommand();
                    _nextEditButton.DetachCommand();
                }
            }
            catch { }
        }

        private void ShowButtons()
        {
            try
            {
                if (TaskbarManager.IsPlatformSupported &&
                    _isAdded &&
                    !_previousEditButton.Button.Visible)
                {
                    _previousEditButton.Button.Visible = true;
                    _previousFrameButton.Button.Visible = true;
                    _stopButton.Button.Visible = true;
                    _playPauseButton.Button.Visible = true;
                    _nextFrameButton.Button.Visible = true;
                    _nextEditButton.Button.Visible = true;

                    // AttachCommand also re-reads CanExecute, so Enabled catches up with changes
                    // made while the buttons were hidden.
                    _previousEditButton.AttachCommand();
                    _previousFrameButton.AttachCommand();
                    _stopButton.AttachCommand();
                    _playPauseButton.AttachCommand();
                    _nextFrameButton.AttachCommand();
                    _nextEditButton.AttachCommand();
                }
            }
            catch { }
        }

        /// <summary>
        /// Create an icon out of a native WPF element
        /// </summary>
        /// <param name="element">The source visual element</param>
        /// <returns>A thumbnail icon of the source visual element; Or <code>null</code> if the element parameter was null</returns>
        public static Icon CreateIcon(UIElement element)
        {
            if (element == null) { return null; }

            // Measuring with unbounded space lets the element report its natural size. Arranging
            // at exactly that size completes the layout that Render needs.
            element.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            element.Arrange(new Rect(0, 0, element.DesiredSize.Width, element.DesiredSize.Height));

            // create a render source so we can create the icon
            RenderTargetBitmap renderSource = new RenderTargetBitmap(
                 (int)element.DesiredSize.Width, (int)element.DesiredSize.Height,
                 96d, 96d, PixelFormats.Pbgra32);
            // At 96 DPI one device-independent unit is one pixel, so a 16 by 16 element gives a 16
            // by 16 bitmap. The int casts truncate fractional sizes, for example 16.7 becomes 16.
            renderSource.Render(element);

            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(renderSource));

            // create icon from stream, then cleanup!
            using (var icoStream = new System.IO.MemoryStream())
            {
                // The PNG bytes are decoded into a GDI+ Bitmap, and its GetHicon handle is wrapped
                // as the System.Drawing Icon that the taskbar button accepts.
                encoder.Save(icoStream);
                Bitmap bmp = new Bitmap(icoStream);
                Icon icon = System.Drawing.Icon.FromHandle(bmp.GetHicon());
                icoStream.Close();
                return icon;
            }
        }

        /// <summary>
        /// Dispose the object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The six buttons are disposed on both the explicit and the finalizer path. The null
            // checks cover a manager whose buttons were never created because AddButtons was not
            // called, the platform was unsupported or the first add failed.
            if (_disposed) { return; }

            if (_previousEditButton != null) { _previousEditButton.Dispose(); }
            if (_previousFrameButton != null) { _previousFrameButton.Dispose(); }
            if (_stopButton != null) { _stopButton.Dispose(); }
            if (_playPauseButton != null) { _playPauseButton.Dispose(); }
            if (_nextFrameButton != null) { _nextFrameButton.Dispose(); }
            if (_nextEditButton != null) { _nextEditButton.Dispose(); }

            _disposed = true;
        }
    }
}
