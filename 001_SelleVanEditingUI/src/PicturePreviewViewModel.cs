/*
 * Preview view model for pictures that adds nothing to AssetPreviewViewModel beyond passing parent
 * and media type.
 */
namespace SelleVan.EditingUI {
	using System.Windows;
	using System.Windows.Controls;
	using SelleVan.AssetsManager;
	using SelleVan.Common;

	public class PicturePreviewViewModel : AssetPreviewViewModel {

		public PicturePreviewViewModel(TreeViewItemViewModel parent, MediaTypes type)
			: base(parent, type) {

		}

	}
}
