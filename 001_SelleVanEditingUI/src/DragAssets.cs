/*
 * Drag-and-drop payload that pairs the drag source with the dragged asset ids. It holds the source
 * only through a WeakReference, so DragSource returns null once the source is collected. A null
 * argument throws ArgumentNullException.
 */
namespace SelleVan.EditingUI {
	using System;
	using System.Collections.Generic;
	using SelleVan.Assets.Interface;

	/// <summary>
	/// class DragAssets
	/// </summary>
	public class DragAssets {

		public DragAssets(IDragSource source, List<AssetId> assets) {
			if (source == null || assets == null) {
				throw new ArgumentNullException("DragAssets");
			}
			this._dragSource = new WeakReference(source);
			this._assets = assets;
		}

		public IDragSource DragSource {
			get {
				return this._dragSource.Target as IDragSource;
			}
		}
		public List<AssetId> Assets {
			get {
				return this._assets;
			}
		}

		#region Fileds

		WeakReference _dragSource;
		List<AssetId> _assets;

		#endregion

	}


}
