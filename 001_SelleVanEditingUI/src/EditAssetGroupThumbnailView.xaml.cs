/*
 * Thumbnail view of an asset group, built entirely from its XAML-defined content in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;

using SelleVan.Common;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
	public partial class EditAssetGroupThumbnailView
    {
		 public EditAssetGroupThumbnailView()
		 {
            this.InitializeComponent();
		}
	}
}
