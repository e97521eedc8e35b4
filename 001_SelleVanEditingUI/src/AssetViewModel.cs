/*
 * Abstract base for an asset item in the tree. It wraps an Asset model, exposes its fields to
 * bindings, and re-raises every model property change under the same name. It computes a thumbnail
 * display size from the model's frame image. It lazily builds single- and multi-item drag adorner
 * elements from templates found through View, which the Loaded command sets from its sender.
 * Dispose detaches the model PropertyChanged handler that the constructor subscribed.
 */
namespace SelleVan.EditingUI {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using SelleVan.Common;
	using SelleVan.Editing;
	using SelleVan.AssetsManager;
	using Assets.Interface;

	public abstract class AssetViewModel : TreeViewItemViewModel, IDragSource {

		/// <summary>
		/// Both adorner elements are measured against this bound, so their DesiredSize is usable
		/// when the drag offset is computed.
		/// </summary>
		protected static readonly Size MaxAdornerSize = new Size(200, 200);
		protected static readonly string SingleAdornerTemplateKey = "SingleAssetDragAdornerTemplate";
		protected static readonly string MultiAdornerTemplateKey = "MultiAssetsDragAdornerTemplate";

		/// <summary>
		/// The default thumbnail size of 80x60, an aspect of about 1.333, decides whether an image
		/// is fitted by width or by height.
		/// </summary>
		static double DefaultThumbnailWidth = 80;
		static double DefaultThumbnailHeight = 60;
		static double MaxThumbnailWidth = 256;
		static double MaxThumbnailHeight = 192;

		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
			"IsSelected", typeof(bool), typeof(AssetViewModel), new UIPropertyMetadata(false)
			);


		protected Asset _model;
		protected FrameworkElement _view;
		protected bool _isDragAdornerEnable;
		protected UIElement _dragAdornerElement;
		protected UIElement _multiDragAdornerElement;

		double _thumbnailDisplayWidth;
		double _thumbnailDisplayHeight;

		public bool CreateByAITag;
		public bool CreateByFace;
		public bool CreateByPlace;

		public AssetViewModel(Asset asset, TreeViewItemViewModel parent)
			: base(parent) {
			this._model = asset;

			// Size is computed once before subscribing; later thumbnail changes recompute it
			// through OnThumbnailChanged.
			this.UpdateImageSize();
			this._model.PropertyChanged += this.Model_PropertyChanged;
		}

		public bool IsSelected {
			get { return (bool)this.GetValue(IsSelectedProperty); }
			set {
				this.SetValue(IsSelectedProperty, value);
			}
		}

		internal Asset Model {
			get {
				return this._model;
			}
		}

		public string Name {
			get {
				return this._model.Name;
			}
			set {
				this._model.Name = value;
			}
		}
		public override string AutomationId {
			get {
				return "Asset." + this.Name;
			}
		}
		public virtual FrameSource ThumbnailSource {
			get {
				if (this._model.ThumbnailSource == null) {
					return this.DefaultThumbnail;
				}
				return this._model.ThumbnailSource;
			}
		}
		public MediaTypes Type {
			get {
				return this._model.MediaType;
			}
		}

		protected Utilities.UndoRedo.History History {
			get {
				return this._model.UndoHistory;
			}
		}
		public string CheckSum {
			get {
				return this._model.CheckSum;
			}
		}
		public virtual bool IsFavorite {
			get {
				return this._model.IsFavorite;
			}
			set {
				if (this._model.IsFavorite != value) {
					this._model.IsFavorite = value;
				}
			}
		}

		/// <summary>
		/// Created on first read once View is set, then cached; while View is null it returns null
		/// and tries again on the next read. If the template is not found, the unmeasured control
		/// is cached anyway.
		/// </summary>
		internal UIElement DragAdornerElement {
			get {
				if (this._dragAdornerElement == null) {
					if (this.View != null) {
						var content = new ContentControl() {
							Content = this
						};
						var template = this.View.FindResource(SingleAdornerTemplateKey) as DataTemplate;
						if (template != null) {
							content.ContentTemplate = template;
							content.Measure(MaxAdornerSize);
						}
						this._dragAdornerElement = content;
					}
				}
				return this._dragAdornerElement;
			}
		}
		internal UIElement MultiDragAdornerElement {
			get {
				// Same lazy caching as DragAdornerElement, but with the multi-asset template.
				if (this._multiDragAdornerElement == null && this.View != null) {
					var content = new ContentControl() {
						Content = this
					};
					var template = this.View.FindResource(MultiAdornerTemplateKey) as DataTemplate;
					if (template != null) {
						content.ContentTemplate = template;
						content.Measure(MaxAdornerSize);
					}
					this._multiDragAdornerElement = content;
				}
				return this._multiDragAdornerElement;
			}
		}

		public virtual FrameworkElement View {
			get {
				return this._view;
			}
			set {
				this._view = value;
			}
		}

		/// <summary>
		/// Without a thumbnail the default 80 is returned, whatever width is stored. The setter
		/// also raises ImageStretch because that value depends on both sizes.
		/// </summary>
		public virtual double ImageWidth {
			get {
				if (this._model.ThumbnailSource == null) {
					return DefaultThumbnailWidth;
				}
				return this._thumbnailDisplayWidth;
			}
			protected set {
				this._thumbnailDisplayWidth = value;
				this.OnPropertyChanged("ImageWidth");
				this.OnPropertyChanged("ImageStretch");
			}
		}

        public virtual double ImageHeight {
			get {
				if (this._model.ThumbnailSource == null) {
					return DefaultThumbnailHeight;
				}
				return this._thumbnailDisplayHeight;
			}
			protected set {
				this._thumbnailDisplayHeight = value;
				this.OnPropertyChanged("ImageHeight");
				this.OnPropertyChanged("ImageStretch");
			}
		}

		public Stretch ImageStretch {
			get {
				// A size of 5 or less on either side turns stretching off, so a tiny image is
				// drawn at its own size instead of being scaled.
				if ((this.ImageHeight <= 5.0) ||
					(this.ImageWidth <= 5.0)) {
					return Stretch.None;
				}
				return Stretch.Uniform;
			}
		}

		internal virtual FrameSource DefaultThumbnail {
			get {
				return null;
			}
		}

		public virtual StaticGroupViewModel ContainerCommonGroup {
			get {
				return base.FindParent<StaticGroupViewModel>();
			}
		}
		public virtual bool IsReadonly {
			get {
				return false;
			}
		}

		public virtual bool CanUse {
			get {
				return true;
			}
		}

		public bool IsDragAdornerEnable {
			get {
				return this._isDragAdornerEnable;
			}
			set {
				// In Adv preview render mode the adorner can't be turned on; turning it off is
				// always allowed.
				if (value && EditingSolution.Configuration.Preview.RenderMode == PreviewRenderMode.Adv) {
					return;
				}

				if (this._isDragAdornerEnable != value) {
					this._isDragAdornerEnable = value;
					this.OnPropertyChanged("IsDragAdornerEnable");
				}
			}
		}

		public ICommand LoadedCommand {
			get {
				return new DelegateCommand<object>(this.OnLoaded);
			}
		}

		public ICommand ClickTemplateCommand {
			get {
				return new DelegateCommand<object>(this.OnCheckBoxClick);
			}
		}

		/// <summary>
		/// Assumes this instance is a FileAssetViewModel, since the cast throws otherwise. Does
		/// nothing when the current timeline has no template dialog.
		/// </summary>
		private void OnCheckBoxClick(object sender) {
			var dlg = EditingViewSolution.EditViewModel.CurrentTimeline.TemplateDlg;
			if (dlg != null) {
				var file = (FileAssetViewModel)(this);
				// Photo slideshows and titles replace the audio item; every other media type
				// replaces a single item.
				if (file.Asset.MediaType == MediaTypes.PhotoSlideShow || file.Asset.MediaType == MediaTypes.Title) {
					dlg.ReplaceAudioItem(file.FullName);
				}
				else {
					dlg.ReplaceSingleItem(file.FullName, true);
				}
			}
		}

		public ICommand UnLoadedCommand {
			get {
				return new DelegateCommand<object>(this.OnUnLoaded);
			}
		}

		void OnLoaded(object sender) {
			this.Loaded(sender);
		}
		void OnUnLoaded(object sender) {
			this.UnLoaded(sender);
		}

		protected virtual void Loaded(object sender) {
			this.View = sender as FrameworkElement;
		}
		protected virtual void UnLoaded(object sender) {
			this._view = null;
		}

		public override string ToString() {
			return this.Name;
		}

		protected virtual List<MenuItemSource> ConstructMenu() { 
			return new List<MenuItemSource>();
		}

        #region Updaters

        /// <summary>
        /// The change is re-raised first. Then a ThumbnailSource change recomputes the image size
        /// and an IsFavorite change calls its hook; other names are only forwarded.
        /// </summary>
        protected virtual void Model_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			this.OnPropertyChanged(e.PropertyName);
			switch (e.PropertyName) {
			case "ThumbnailSource":
				this.OnThumbnailChanged();
				break;
			case "IsFavorite":
				this.OnIsFavoriteChanged();
				break;
			}
		}
		protected virtual void OnIsFavoriteChanged() { }
		protected virtual void OnThumbnailChanged() {
			this.UpdateImageSize();
		}

		/// <summary>
		/// Fits the frame image within 256x192 while keeping its aspect. A 400x200 image (aspect 2,
		/// above 80/60) is width-bound, giving 256x128; a 100x200 image (aspect 0.5) is
		/// height-bound, giving 96x192. Nothing changes when there is no thumbnail or FrameOnLocal
		/// is null, and a null frame image resets the size to 80x60.
		/// </summary>
		void UpdateImageSize() {
			var thumbnailSource = this._model.ThumbnailSource;
			if (thumbnailSource != null) {
				if (thumbnailSource.FrameOnLocal != null) {
					var image = thumbnailSource.FrameImage;
					if (image != null) {
						var aspect = (image.Width / image.Height);
						var defaultAspect = (DefaultThumbnailWidth / DefaultThumbnailHeight);
						if (aspect > defaultAspect) {
							this.ImageWidth = Math.Min(MaxThumbnailWidth, image.Width);
							// ImageHeight is derived from the already clamped ImageWidth, so these
							// two setters must run in this order.
							this.ImageHeight = this.ImageWidth / aspect;
						}
						else {
							this.ImageHeight = Math.Min(MaxThumbnailHeight, image.Height);
							this.ImageWidth = this.ImageHeight * aspect;
						}
					}
					else {
						this.ImageWidth = DefaultThumbnailWidth;
						this.ImageHeight = DefaultThumbnailHeight;
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Unsubscribing removes the model's reference to this view model held through the handler.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				this._model.PropertyChanged -= this.Model_PropertyChanged;
			}
			base.Dispose(disposing);
		}
	}
}
