/*
 * Chooses the name template for an asset item: the editable one when the asset view model is not
 * read-only, the static one otherwise. Each template is looked up by resource key from the
 * container on first use and kept in a static field shared by every selector instance.
 */
using System.Windows;
using System.Windows.Controls;
using SelleVan.AssetsManager;

namespace SelleVan.EditingUI
{
	///<summary>
	/// Displayer template selector for the asset.
	///</summary>
	public class AssetNameDisplayerTemplateSelector : DataTemplateSelector
	{
		#region private fields and functions
		/// <summary>
		/// Static caches, filled from whichever container first asks. If the resource is not a
		/// DataTemplate, the field stays null and the lookup repeats on the next call.
		/// </summary>
		private static DataTemplate _staticDisplayerTemplate;
		private static DataTemplate _editableDisplayerTemplate;
		private static DataTemplate GetStaticDisplayerTemplate(FrameworkElement element)
		{
			if ((_staticDisplayerTemplate) == null)
				_staticDisplayerTemplate = element.FindResource("StaticNameTemplate") as DataTemplate;
			return _staticDisplayerTemplate;
		}
		private static DataTemplate GetEditableDisplayerTemplate(FrameworkElement element)
		{
			if ((_editableDisplayerTemplate) == null)
				_editableDisplayerTemplate = element.FindResource("EditableNameTemplate") as DataTemplate;
			return _editableDisplayerTemplate;
		}
		#endregion

		///<inheritdocs/>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			AssetViewModel asset = item as AssetViewModel;
			FrameworkElement uiContainer = container as FrameworkElement;
			if ((asset != null) && (uiContainer != null))
			{
				if (!asset.IsReadonly)
					return GetEditableDisplayerTemplate(uiContainer);
				else
					return GetStaticDisplayerTemplate(uiContainer);
			}

			// Non-asset items and containers that are not FrameworkElements get no template.
			return null;
		}
	}
}
