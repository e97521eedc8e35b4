/*
 * Displays decoded video in WPF by sharing a Direct3D9 surface through one D3DImage, which is the
 * source of both the internal Image child and the Container's image. Init creates that D3DImage
 * when none exists and, when a source is set, a DirectShow builder chosen by source type whose
 * media events feed the playback event handling. MediaOpened stores the event data as the
 * PresentHelper, and each ImageUpdated queues a render-priority dispatcher call that takes a
 * surface from it, sets it as the back buffer and marks the whole image dirty. MediaClosed drops
 * the helper and clears the back buffer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace SelleVan.Common
{
    /// <summary>
    /// Player that renders video through a D3DImage.
    /// </summary>
    public class D3DImagePlayer : BasePlayer
    {
        private D3DImage _d3dImage = null;
        private Image _videoImage = null;
        /// <summary>
        /// Set from MediaOpened event data and cleared on MediaClosed; while it is null,
        /// InvalidateVideoImage returns without queuing anything.
        /// </summary>
        private PresentHelper _presentHelper = null;

        public D3DImageContainer Container
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the D3DImagePlayer class.
        /// </summary>
        public D3DImagePlayer()
        {
            _videoImage = new Image();
            // Registering the Image as a visual child puts it in the visual tree;
            // VisualChildrenCount and GetVisualChild below report it as the only child.
            AddVisualChild(_videoImage);
            Container = new D3DImageContainer();
        }

        protected override void Init()
        {
            base.Init();
            // Repeated Init calls reuse the existing D3DImage; Uninit nulls it, so the next Init
            // builds a new one and rewires both image sources.
            if (_d3dImage == null)
            {
                _d3dImage = new D3DImage();

                _d3dImage.IsFrontBufferAvailableChanged += D3DImage_IsFrontBufferAvailableChanged;
                _videoImage.Source = _d3dImage;
                Container.VideoImage.Source = _d3dImage;
            }
            // MediaFile sources get the media-file builder and every other source type gets the
            // timeline builder.
            if (_builder == null && _source != null)
            {
                if (_source.Type == PlayBackSourceType.MediaFile)
                {
                    _builder = DirectShowBuilder.CreateHandler<D3DImageMediaFileBuilder>(true);
                }
                else
                {
                    _builder = DirectShowBuilder.CreateHandler<D3DImageTimelineBuilder>(true);
                }
                _builder.MediaEventHappened += HandlePlaybackEvent;
            }
        }

        protected override void Uninit()
        {
            if (_d3dImage != null)
            {
                _videoImage.Source = null;
                _d3dImage.IsFrontBufferAvailableChanged -= D3DImage_IsFrontBufferAvailableChanged;
                _d3dImage = null;                
            }
           
            base.Uninit();
        }

        /// <summary>
        /// Only the change to an available front buffer is acted on; a lost front buffer is
        /// ignored.
        /// </summary>
        private void D3DImage_IsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_d3dImage == null)
                return;
            if (!_d3dImage.IsFrontBufferAvailable)
                return;

            InvalidateVideoImage();

            // Below Windows Vista (major version 6) the source is reopened with IsRebuild set,
            // while newer systems only call Refresh.
            if (Environment.OSVersion.Version.Major < 6)
            {
                if (_source != null)
                {
                    _source.IsRebuild = true;
                    OpenSource(_source);
                }
            }
            else
            {
                Refresh();
            }
        }
        
        /// <summary>
        /// The player sizes itself to whatever the Image wants within the offered space.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            _videoImage.Measure(availableSize);
            return _videoImage.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _videoImage.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            // Any index above 0 throws, since the Image is the sole child.
            if (index > 0) throw new IndexOutOfRangeException();
            return _videoImage;
        }

        protected void SetBackBuffer(IntPtr backBuffer)
        {
            if (_d3dImage == null)
                return;

            // Invoke runs synchronously on the D3DImage's dispatcher thread, so the caller waits
            // until the back buffer is set; exceptions are logged, not rethrown.
            _d3dImage.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    _d3dImage.Lock();
                    try
                    {
                        _d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, backBuffer);
                    }
                    finally
                    {
                        _d3dImage.Unlock();
                    }
                }
                catch (Exception ex)
                {
                    NVTrace.ExceptionOutput(ex);
                }
            }));
        }
        /// <summary>
        /// Invalidates the video image.
        /// </summary>
        protected void InvalidateVideoImage()
        {
            if (_presentHelper == null || _d3dImage == null)
                return;

            // BeginInvoke returns at once; because the queued call may run after Uninit or
            // MediaClosed, the null and front-buffer checks are repeated inside it.
            _d3dImage.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_d3dImage == null)
                    return;
                if (!_d3dImage.IsFrontBufferAvailable)
                    return;
                // A local copy keeps the same helper for LockRender and UnLockRender even if
                // MediaClosed clears the field meanwhile.
                var presentHelper = _presentHelper;
                if (presentHelper == null)
                    return;

                var surfaceInfo = presentHelper.LockRender();
                if (surfaceInfo == null)
                    return;
                // Already-presented frames and empty surfaces are skipped, but UnLockRender still
                // runs for any non-null surfaceInfo.
                if (!surfaceInfo.IsPresented && surfaceInfo.Surface != IntPtr.Zero)
                {
                    if (surfaceInfo.Surface != IntPtr.Zero)
                    {
                        try
                        {
                            _d3dImage.Lock();
                            try
                            {
                                _d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, surfaceInfo.Surface);
                                // The dirty rect spans the full pixel size, so a 1920×1080 surface
                                // is marked from (0,0) to (1920,1080).
                                _d3dImage.AddDirtyRect(new Int32Rect(0, 0, _d3dImage.PixelWidth, _d3dImage.PixelHeight));
                            }
                            finally
                            {
                                _d3dImage.Unlock();
                            }
                        }
                        catch (Exception ex)
                        {
                            NVTrace.ExceptionOutput(ex);
                        }
                    }
                }

                presentHelper.UnLockRender(surfaceInfo);
            }), DispatcherPriority.Render);
        }

        protected override void OnPlaybackEvent(object sender, PlaybackEventArgs e)
        {
            base.OnPlaybackEvent(sender, e);
            if(e.Event == PlaybackEvent.ImageUpdated)
            {
                InvalidateVideoImage();
            }
            else if(e.Event == PlaybackEvent.MediaClosed)
            {
                // The helper is cleared before the back buffer, so invalidations still queued
                // return early instead of setting a surface again.
                _presentHelper = null;
                SetBackBuffer(IntPtr.Zero);
            }
            else if(e.Event == PlaybackEvent.MediaOpened)
            {
                _presentHelper = (PresentHelper)e.Data;
            }
        }
    }
}
