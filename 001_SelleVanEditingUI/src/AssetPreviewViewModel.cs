/*
 * Base view model for an asset preview pane. It holds the previewed asset, tracks the preview
 * control that serves as drag origin, and starts drag-and-drop of the shown asset. Setting
 * CurrentAsset raises its own change notification and then calls the OnCurrentAssetChanged hook.
 * Subclasses extend that hook after calling the base, which keeps IsContentEmpty updated. OnLoaded
 * finds "PART_PreviewControl" and OnUnloaded releases it, while a DataContext change hands the
 * control to the new view model.
 */
namespace SelleVan.EditingUI {
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Documents;
	using System.Windows.Input;
	using SelleVan.AssetsManager;
	using SelleVan.Common;

	public class AssetPreviewViewModel : TreeViewItemViewModel, IDragBeginHandler, IDragSource {

		public AssetPreviewViewModel(TreeViewItemViewModel parent, MediaTypes type)
			: base(parent) {
			this.MediaType = type;
		}

		public ICommand LoadedCommand {
			get {
				return new DelegateCommand<object>(this.OnLoaded);
			}
		}
		public ICommand UnloadedCommand {
			get {
				return new DelegateCommand<object>(this.OnUnloaded);
			}
		}

		protected IAssetPreviewer Asset {
			get {
				return this._asset;
			}
		}

		/// <summary>
		/// Asset and CurrentAsset read the same field; only this setter notifies and runs
		/// OnCurrentAssetChanged.
		/// </summary>
		public IAssetPreviewer CurrentAsset {
			get {
				return this._asset;
			}
			set {
				if (this._asset != value) {
					IAssetPreviewer oldAsset = this._asset;
					this._asset = value;
					this.OnPropertyChanged("CurrentAsset");
					this.OnCurrentAssetChanged(oldAsset, value);
				}
			}
		}

		public bool IsContentEmpty {
			get {
				return this.CurrentAsset == null;
			}
		}

		public MediaTypes MediaType { get; set; }

		protected virtual void OnCurrentAssetChanged(IAssetPreviewer oldValue, IAssetPreviewer newValue) {
			this.OnPropertyChanged("IsContentEmpty");
		}
		internal virtual void OnTabChanged(bool isSelected) { }

		protected virtual void OnLoaded(object sender) {
			var rootView = sender as FrameworkElement;
			if (rootView != null) {
				// FindName searches the view's name scope; if no control of that name is found,
				// _dragControl keeps its previous value.
				var previewControl = rootView.FindName("PART_PreviewControl") as FrameworkElement;
				if (previewControl != null) {
					this._dragControl = previewControl;
				}
				rootView.DataContextChanged += this.rootView_DataContextChanged;
			}
		}
		/// <summary>
		/// Only the new view model is given the control; the old one keeps its _dragControl until
		/// its own OnUnloaded clears it.
		/// </summary>
		void rootView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
			var currentNew = e.NewValue as AssetPreviewViewModel;
			if (currentNew == null) {
				return;
			}
			var rootView = sender as FrameworkElement;
			if (rootView != null) {
				var previewControl = rootView.FindName("PART_PreviewControl") as FrameworkElement;
				if (previewControl != null) {
					currentNew._dragControl = previewControl;
				}
			}
		}

		protected virtual void OnUnloaded(object sender) {
			var rootView = sender as FrameworkElement;
			if (rootView != null) {
				rootView.DataContextChanged -= this.rootView_DataContextChanged;
			}
			this._dragControl = null;
		}

		/// <summary>
		/// Builds a new adorner on every read. It shows the asset's single-item adorner element
		/// over the drag control, in the adorner layer of the enclosing MediaDataViewModel's view.
		/// Returns null when the asset is not an AssetViewModel.
		/// </summary>
		public DragAdorner DragAdorner {
			get {
				var asset = this._asset as AssetViewModel;
				if (asset == null) {
					return null;
				}

				return new DragAdorner(this._dragControl, asset.DragAdornerElement,
					AdornerLayer.GetAdornerLayer(asset.FindParent<MediaDataViewModel>().View), 1);
			}
		}

		public bool IsDragAdornerEnable {
			get {
				return this._isDragAdornerEnable;
			}
			set {
				if (this._isDragAdornerEnable != value) {
					this._isDragAdornerEnable = value;
					this.OnPropertyChanged("IsDragAdornerEnable");
				}
			}
		}

		/// <summary>
		/// Centers the adorner horizontally on the pointer and places it 80% of its height above
		/// it. With the pointer at (100, 50) and a desired size of 80x40, the result is (60, 18).
		/// isVisible is not changed, and DesiredSize comes from the Measure call in
		/// AssetViewModel.DragAdornerElement.
		/// </summary>
		public Point GetRelativeOffset(ref bool isVisible) {
			var asset = this._asset as AssetViewModel;
			if (asset == null) {
				return new Point();
			}

			var mousePos = MouseUtilities.GetMousePosition(this._dragControl);
			var size = asset.DragAdornerElement.DesiredSize;

			var scaleX = 0.5;
			var scaleY = 0.8;

			return new Point(mousePos.X - size.Width * scaleX, mousePos.Y - size.Height * scaleY);
		}
		public void OnDragBegin(DragBeginEventArgs e) {
			var asset = this._asset as AssetViewModel;
			if (asset == null) {
				return;
			}

			// A sub-clip is checked against its parent file asset, so dragging a sub-clip of a
			// missing file is refused as well.
			var fileAsset = asset as FileAssetViewModel;
			if (fileAsset == null) {
				var subClip = asset as SubClipViewModel;
				if (subClip != null) {
					fileAsset = subClip.Parent as FileAssetViewModel;
				}
			}
			if (fileAsset != null && fileAsset.IsSourceFileExist == false) {
				fileAsset.HandleFileMissed();
				return;
			}

			// The payload carries this view model as drag source and the single asset id, stored
			// under the DragAssets type as its data format.
			var dataObj = new DataObject(typeof(DragAssets),
				new DragAssets(this, new List<Assets.Interface.AssetId>() { asset.Model.AssetID }));
			this.IsDragAdornerEnable = true;
			if (this._dragControl != null) {
				// DragDrop.DoDragDrop returns only when the drag operation ends.
				DragDrop.DoDragDrop(this._dragControl, dataObj,
					DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
			}
		}
		public void OnGiveFeedback(GiveFeedbackEventArgs e) {
			// A Link effect shows the prohibition cursor and every other effect a hand. Marking
			// the event handled keeps WPF from applying its default drag cursors.
			if (e.Effects == DragDropEffects.Link) {
				Mouse.SetCursor(CursorHelper.Prohibition);
			}
			else {
				Mouse.SetCursor(Cursors.Hand);
			}
			e.Handled = true;
		}

		#region Fileds

		IAssetPreviewer _asset;
		FrameworkElement _dragControl;
		bool _isDragAdornerEnable;

		#endregion

	}
}
