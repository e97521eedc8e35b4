using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// This WinForm control is used by WPF to host a WinForm control.
    /// </summary>
    public class WinFormPlaybackControl : Control
    {
        /// <summary>
        /// Gets or sets the Preview of this window.
        /// </summary>
        public SelleVan.Editing.TimelinePreview Preview { get; set; }

        /// <summary>
        /// Gets or sets the MediaPreview of this window.
        /// </summary>
        public SelleVan.Editing.MediaFilePreview MediaPreview { get; set; }

        /// <summary>
        /// Initializes a new instance of the WinFormPlaybackControl class.
        /// </summary>
        public WinFormPlaybackControl()
        {
            InitializeComponent();

            //Set the Size of the window.
            this.SizeChanged += new EventHandler(this.WinFormPlaybackControl_SizeChanged);
        }

        /// <summary>
        /// Runs on every resize so the video window always fills the control. Both previews receive
        /// the same rectangle anchored at the top-left corner, and a null preview is skipped.
        /// </summary>
        private void WinFormPlaybackControl_SizeChanged(object sender, EventArgs e)
        {
            if (this.Preview != null)
            {
                this.Preview.UpdateHWndPosition(0, 0, this.Width, this.Height);
            }

            if (this.MediaPreview != null)
            {
                // Take MediaPreview into account.
                MediaPreview.UpdateHWndPosition(0, 0, this.Width, this.Height);
            }
        }

        /// <summary>
        /// Draws the control.
        /// </summary>
        /// <param name="pe">A PaintEventArgs that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            if (this.Preview != null)
            {
                // Without a loaded timeline there is no video to repaint, so only the background
                // is drawn.
                if (this.Preview.IsTimelineLoaded)
                {
                    // The control's window handle and device context are passed so the preview
                    // draws into this control's surface.
                    this.Preview.RepaintVideo(this.Handle, pe.Graphics.GetHdc());
                    pe.Graphics.ReleaseHdc();
                }
                else
                {
                    base.OnPaintBackground(pe);
                }
            }

            if (this.MediaPreview != null)
            {
                // Take MediaPreview into account.
                MediaPreview.RepaintVideo(this.Handle, pe.Graphics.GetHdc());
            }
        }

        /// <summary>
        /// Paints the background of the control.
        /// </summary>
        /// <param name="pevent">A PaintEventArgs that contains information about the control to paint.</param>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
        }

        /// <summary>
        /// Processes the System messages. 
        /// </summary>
        /// <param name="m">A System Message.</param>
        protected override void WndProc(ref Message m)
        {
            // WM_DISPLAYCHANGE arrives when the display resolution or color depth changes. Each
            // existing preview is told before default handling.
            if (m.Msg == WM_DISPLAYCHANGE)
            {
                // Message has been changed. Forward this, so that 
                // the overlay mixer can handle this.
                if (this.Preview != null)
                {
                    this.Preview.DisplayModeChanged();
                }

                if (this.MediaPreview != null)
                {
                    // Take MediaPreview into account.
                    MediaPreview.DisplayModeChanged();
                }
            }

            // Every message, including WM_DISPLAYCHANGE, still goes to the base handler so normal
            // control behaviour is kept.
            base.WndProc(ref m);
        }

#region IDisposable Member

        /// <summary>
        /// Releases the underlying resources
        /// </summary>
        /// <param name="disposing">True if called by the Dispose method. False if called by the destructor.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only from an explicit Dispose call, not from the
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
#endregion

#region Callback Functions

        // ==================================================================== //
        // Windows-Messages that are handled
        // ==================================================================== //

        const int WM_DISPLAYCHANGE = 0x007E; // Do when the display mode is changed

        private IContainer components;

#endregion // Callback Functions
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // WinFormPlaybackControl
            // 
            this.ResumeLayout(false);

        }
    }
}
