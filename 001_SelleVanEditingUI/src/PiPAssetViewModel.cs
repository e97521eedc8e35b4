/*
 * PipAssetViewModel wraps a picture-in-picture asset for the editing UI, reading most values
 * straight from the model held in the base class's _model field. Thumbnail size comes from one
 * static width shared by every instance, with the height worked out from the asset's aspect ratio.
 * 4K support is reported only when both the current timeline and the asset allow it. Changes to
 * the base IsSelected dependency property are passed on to subscribers of IsSelectedChanged.
 */
namespace SelleVan.EditingUI
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    using SelleVan.Assets.Interface;
    using SelleVan.AssetsManager;
    using SelleVan.Common;


    public class PipAssetViewModel : AssetViewModel
    {
        #region Constructors
        /// <summary>
        /// The base stores the asset as _model, and each getter below casts it back with "as", so
        /// they all depend on _model being a PictureInPictureAsset.
        /// </summary>
        public PipAssetViewModel(PictureInPictureAsset asset, TreeViewItemViewModel parent)
            : base(asset, parent)
        {
        }
        #endregion
        /// <summary>
        /// Gets and sets the aspect ratio.
        /// </summary>
        public AspectRatio AspectRatio
        {
            get { return (this._model as PictureInPictureAsset).AspectRatio; }
            set { (this._model as PictureInPictureAsset).AspectRatio = value; }
        }

        /// <summary>
        /// Gets the UI automation id string.
        /// </summary>
        public override string AutomationId
        {
            // The "PiPAsset." prefix keeps these automation ids apart from other asset kinds that
            // also build theirs from Name.
            get { return "PiPAsset." + Name; }
        }

        /// <summary>
        /// Gets the width of the thumbnail
        /// </summary>
        private static int DefaultThumbnailWidth = 79;

        /// <summary>
        /// Gets main video's thumbnail
        /// </summary>
        public FrameSource Thumbnail
        {
            get
            {
                return (this._model as PictureInPictureAsset).ThumbnailSource;
            }
        }

        /// <summary>
        /// Gets transition's priview file
        /// </summary>
        public Uri TemplatePreviewFile
        {
            get { return (this._model as PictureInPictureAsset).PreviewVideoFile; }
        }

        /// <summary>
        /// Gets transition's path file
        /// </summary>
        public string TemplateFile
        {
            get { return (this._model as PictureInPictureAsset).TemplateUri.LocalPath; }
        }

        /// <summary>
        /// Backing field for IsCurrentTemplate.
        /// </summary>
        private bool IsCurrent = false;
        /// <summary>
        /// Gets and sets whether the item is selected.
        /// </summary>
        public bool IsCurrentTemplate
        {
            get { return IsCurrent; }
            set
            {
                // The notification is raised only on a real change, so setting the same value
                // again does not refresh bindings.
                if (IsCurrent != value)
                {
                    IsCurrent = value;
                    OnPropertyChanged("IsCurrentTemplate");
                }
            }
        }

        /// <summary>
        /// Gets the width of the thumbnail.
        /// </summary>
        public static int ThumbnailWidth
        {
            get { return DefaultThumbnailWidth; }
        }

        /// <summary>
        /// Gets the height of the thumbnail.
        /// </summary>
        public int ThumbnailHeight
        {
            get
            {
                // Integer division truncates the height: a 16:9 asset gives 79 * 9 / 16 = 711 / 16
                // = 44, and any other ratio gives 79 * 3 / 4 = 237 / 4 = 59.
                if ((_model as PictureInPictureAsset).AspectRatio == AspectRatio.Screen_16_9)
                {
                    return ThumbnailWidth * 9 / 16;
                }

                return ThumbnailWidth * 3 / 4;
            }
        }


        public IList<GraphicsAsset> AvailableBackgroundImage
        {
            get
            {
                return (_model as PictureInPictureAsset).GetAvailableBackground();
            }
        }

        public double DefaultDuration
        {
            get { return (_model as PictureInPictureAsset).DefaultDurationInSecond; }
        }

        public double MinimalDuration
        {
            get { return (_model as PictureInPictureAsset).MinDurationInSecond; }
        }

        public Guid PipAssetGuid
        {
            get { return (_model as PictureInPictureAsset).Guid; }
        }

        public override bool CanUse
        {
            get { return (_model as PictureInPictureAsset).CanUse; }
        }

        public bool Support4k
        {
            get
            {
                // The asset's own flag is checked only when the timeline resolution is UHD 4K; on
                // any other timeline the result is false whatever the asset supports.
                if (!TimelineSetting.IsUHDTV4KResolution(TimelineSetting.GetTimelineSetting(EditingViewSolution.Current.Setting).Resolution))
                {
                    return false;
                }

                return (_model as PictureInPictureAsset).Support4k;
            }
        }

        protected internal delegate void IsSelectedEventHandler(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs);

        /// <summary>
        /// Raised from OnPropertyChanged with the original dependency-property change arguments.
        /// </summary>
        protected internal event IsSelectedEventHandler IsSelectedChanged;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only changes to IsSelectedProperty are forwarded, and the null check means nothing
            // is raised when there are no subscribers.
            if (e.Property == AssetViewModel.IsSelectedProperty && IsSelectedChanged != null)
            {
                this.IsSelectedChanged(this, e);
            }
        }
    }
}
