/*
 * Shows grabbed video frames in a WPF Image. Init picks a media-file or timeline grabber builder.
 * On MediaOpened it hands over a bitmap through PresentHelper, and each ImageUpdated invalidates
 * that bitmap so the Image shows the new frame. The same bitmap is shown in Container's
 * VideoImage. Before a timeline opens, its first group is forced to RGB32, and a format change
 * marks the source for rebuild. A twin mode seeks to two positions in turn and stores a frozen
 * copy of each frame in LeftImage and RightImage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SelleVan.Common.Interop;
using Ne = NEE;

namespace SelleVan.Common
{
    public class GrabberPlayer : BasePlayer
    {
        protected Border _border = null;
        protected Image _videoImage = null;
        /// <summary>
        /// Shared frame bitmap created on MediaOpened; both _videoImage and Container.VideoImage
        /// display it.
        /// </summary>
        protected BitmapSource _bitmapSource = null;
        /// <summary>
        /// With IsKeepFrame, true while a new bitmap waits for its first ImageUpdated before it
        /// replaces the image shown.
        /// </summary>
        protected bool _isUpdated = false;

        /// <summary>
        /// When true, the last picture stays visible after close, and a new bitmap appears only
        /// once its first frame arrives.
        /// </summary>
        public bool IsKeepFrame
        {
            get;
            set;
        }

        public GrabberContainer Container
        {
            private set;
            get;
        }

        /// <summary>
        /// The image is mirrored vertically, and the aspect correction set later keeps the -1 Y
        /// scale. The clipping Border is the only visual child; it is registered with
        /// AddVisualChild to match VisualChildrenCount and GetVisualChild.
        /// </summary>
        public GrabberPlayer()
            : base()
        {
            IsKeepFrame = false;

            _videoImage = new Image();
            _videoImage.RenderTransformOrigin = new Point(0.5, 0.5);
            _videoImage.LayoutTransform = new ScaleTransform(1, -1);
            _border = new Border();
            _border.ClipToBounds = true;
            _border.Child = _videoImage;
            base.AddVisualChild(_border);
            Container = new GrabberContainer();
        }

        /// <summary>
        /// The base call drops a builder of the wrong type; a new one is then created for the
        /// source type and its events are routed to HandlePlaybackEvent.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            if (_builder == null && _source != null)
            {
                if (_source.Type == PlayBackSourceType.MediaFile)
                {
                    _builder = DirectShowBuilder.CreateHandler<GrabberMediaFileBuilder>(true);
                }
                else
                {
                    _builder = DirectShowBuilder.CreateHandler<GrabberTimelineBuilder>(true);
                }
                _builder.MediaEventHappened += new EventHandler<PlaybackEventArgs>(HandlePlaybackEvent);
            }
        }

        protected override void Uninit()
        {
            base.Uninit();
            if (_bitmapSource != null)
            {
                _bitmapSource = null;
            }
            if (_videoImage != null)
            {
                _videoImage.Source = null;
            }
            if (Container != null)
            {
                Container.Uninit();
            }
        }

        /// <summary>
        /// The element takes the size of its border, which in turn sizes itself to the image.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            _border.Measure(availableSize);
            return _border.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _border.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index > 0)
            {
                throw new IndexOutOfRangeException();
            }
            return _border;
        }

        #region interface IPlayer
        /// <summary>
        /// Only timeline sources are compared, against the previous source's timeline or null; a
        /// rebuild flag set here travels with the source into the builder.
        /// </summary>
        public override void OpenSource(PlayBackSource source)
        {
            if (source != null && source.Timeline != null)
            {
                bool isVideoChanged = CompareVideoFormat(_source == null ? null : _source.Timeline, source.Timeline);
                if (isVideoChanged)
                {
                    source.IsRebuild = true;
                }
            }

            base.OpenSource(source);
        }

        /// <summary>
        /// Returns true when the format changed. As a side effect it always forces newTimeline's
        /// first group output to RGB32 for the grabber, so formats are compared before that write.
        /// Group 0 is assumed to be video.
        /// </summary>
        private bool CompareVideoFormat(Ne.NeTimeline oldTimeline, Ne.NeTimeline newTimeline)
        {
            // A null or empty new timeline counts as changed, and its format is left untouched.
            if (newTimeline == null || newTimeline.Duration <= 0)
            {
                return true;
            }
            bool result = true;

            // newFormat is a copy of the format (it is written back through outputFormat below), so
            // the colour change only lands once it is assigned back.
            Ne.TLVideoFormat newFormat = newTimeline.GetGroup(0).OutputFormat.VideoFormat;
            if (oldTimeline != null && oldTimeline.Duration > 0)
            {
                Ne.TLVideoFormat oldFormat = oldTimeline.GetGroup(0).OutputFormat.VideoFormat;

                // Colour is not compared. Example: an old 1280x720 format and a new 1920x1080 one
                // return true, so OpenSource sets IsRebuild.
                if (oldFormat.AspectRatio == newFormat.AspectRatio
                    && oldFormat.Height == newFormat.Height
                    && oldFormat.Width == newFormat.Width
                    && oldFormat.PreviewQuality == newFormat.PreviewQuality
                    && oldFormat.FrameDuration == newFormat.FrameDuration
                    )
                {
                    result = false;
                }
            }

            Ne.TLOutputFormat outputFormat = newTimeline.GetGroup(0).OutputFormat;
            newFormat.Color = Ne.TLColorSpace.RGB32;
            outputFormat.VideoFormat = newFormat;
            newTimeline.GetGroup(0).OutputFormat = outputFormat;

            return result;
        }

        protected override void OnPlaybackEvent(object sender, PlaybackEventArgs e)
        {
            // The base runs first, so state and listeners are updated before twin handling and
            // before the bitmap is created or refreshed.
            base.OnPlaybackEvent(sender, e);
            OnTwinPlaybackEvent(e);
            if (e.Event == PlaybackEvent.MediaOpened)
            {
                if (_builder == null)
                {
                    return;
                }
                PresentHelper helper = e.Data as PresentHelper;
                if (helper != null)
                {
                    Size size = helper.Resolution;
                    Size aspectRatio = helper.AspectRatio;

                    int width = (int)size.Width;
                    int height = (int)size.Height;

                    // Any earlier bitmap is discarded, so every MediaOpened creates a new one at
                    // the reported resolution; a zero width or height leaves none.
                    if (_bitmapSource != null)
                    {
                        _bitmapSource = null;
                    }
                    if (_bitmapSource == null)
                    {
                        if (width <= 0 || height <= 0)
                        {
                            return;
                        }

                        _bitmapSource = helper.CreateBitmap(size);

                        double ratio = 1;
                        if (_source != null && aspectRatio != Size.Empty)
                        {
                            // Horizontal correction from the display aspect. Example: 720x576 at
                            // 16:9 gives 576*16/(9*720) ≈ 1.422, so the image is drawn about 1024
                            // units wide.
                            ratio = height * aspectRatio.Width / (aspectRatio.Height * width);
                        }
                        _videoImage.LayoutTransform = new ScaleTransform(ratio, -1);
                        if (Container != null)
                        {
                            Container.VideoImage.LayoutTransform = new ScaleTransform(ratio, -1);
                        }

                        if (IsKeepFrame)
                        {
                            _isUpdated = true;//需要直到刷新了位图才更新
                        }
                        else
                        {
                            _videoImage.Source = _bitmapSource;
                            if (Container != null)
                            {
                                Container.VideoImage.Source = _bitmapSource;
                            }
                        }
                    }
                }
            }
            else if (e.Event == PlaybackEvent.ImageUpdated)
            {
                // Invalidate makes WPF reread the bitmap's memory for the new frame; exceptions
                // from refreshing are swallowed.
                try
                {
                    if (_bitmapSource != null)
                    {
                        if (_bitmapSource is InteropBitmap)
                        {
                            (_bitmapSource as InteropBitmap).Invalidate();
                        }

                        if (IsKeepFrame && _isUpdated)
                        {//视频会闪，但是音频文件却需要这个

                            _videoImage.Source = _bitmapSource;
                            if (Container != null)
                            {
                                Container.VideoImage.Source = _bitmapSource;
                            }
                            _isUpdated = false;
                        }
                    }
                }
                catch { }
            }
            else if (e.Event == PlaybackEvent.MediaClosed)
            {
                if (_bitmapSource != null)
                {
                    _bitmapSource = null;
                }
                // With IsKeepFrame the images keep showing the last frame after close.
                if (!IsKeepFrame && _videoImage != null)
                {
                    _videoImage.Source = null;
                    if (Container != null)
                    {
                        Container.VideoImage.Source = null;
                    }
                }
            }
        }
        #endregion

        #region Twin preview

        private Image _leftImage;
        private Image _rightImage;
        /// <summary>
        /// Start and stop positions of the current twin grab.
        /// </summary>
        private long[] _twinPositions;
        /// <summary>
        /// Index in _twinPositions of the frame being waited for, or -1 when no grab is running.
        /// </summary>
        private int _twinIndex = -1;

        /// <summary>
        /// The frame grabbed at the start position by GrabberTwin.
        /// </summary>
        public Image LeftImage
        {
            get
            {
                if (_leftImage == null)
                {
                    _leftImage = CreateTwinImage();
                }
                return _leftImage;
            }
        }

        /// <summary>
        /// The frame grabbed at the stop position by GrabberTwin.
        /// </summary>
        public Image RightImage
        {
            get
            {
                if (_rightImage == null)
                {
                    _rightImage = CreateTwinImage();
                }
                return _rightImage;
            }
        }

        /// <summary>
        /// Grabs the frames at startPos and stopPos of the opened media into LeftImage and
        /// RightImage, one after the other: each seek's next frame is copied into its image.
        /// </summary>
        public void GrabberTwin(long startPos, long stopPos)
        {
            // Calling again restarts from the first position and replaces any grab in progress.
            _twinPositions = new long[] { startPos, stopPos };
            _twinIndex = 0;
            Seek(startPos, false);
        }

        /// <summary>
        /// Takes the current aspect transform; each grabbed frame copies it again in case it has
        /// changed since.
        /// </summary>
        private Image CreateTwinImage()
        {
            Image image = new Image();
            image.RenderTransformOrigin = new Point(0.5, 0.5);
            image.LayoutTransform = _videoImage.LayoutTransform;
            return image;
        }

        private void OnTwinPlaybackEvent(PlaybackEventArgs e)
        {
            if (_twinPositions == null || _twinIndex < 0)
            {
                return;
            }
            if (e.Event == PlaybackEvent.MediaOpened)
            {
                // The graph was still being built when the first seek was asked for.
                Seek(_twinPositions[_twinIndex], false);
            }
            else if (e.Event == PlaybackEvent.ImageUpdated && _bitmapSource != null)
            {
                // The frame is copied into a new bitmap and frozen, so later invalidations of the
                // shared bitmap do not change the stored image.
                Image target = _twinIndex == 0 ? LeftImage : RightImage;
                WriteableBitmap frame = new WriteableBitmap(_bitmapSource);
                frame.Freeze();
                target.LayoutTransform = _videoImage.LayoutTransform;
                target.Source = frame;

                // After the second frame the index becomes -1 and twin handling stops.
                _twinIndex++;
                if (_twinIndex < _twinPositions.Length)
                {
                    Seek(_twinPositions[_twinIndex], false);
                }
                else
                {
                    _twinIndex = -1;
                }
            }
            else if (e.Event == PlaybackEvent.MediaClosed)
            {
                // Closing the media cancels a grab that has not finished.
                _twinIndex = -1;
            }
        }

        #endregion
    }
}
