/*
 * Picks the property-panel template for an asset previewer from its media type. Video and audio
 * share one template, while picture and seamless audio each get their own. Each template is found
 * once by resource lookup on the container and then kept in a static field.
 */
using System.Windows;
using System.Windows.Controls;
using SelleVan.AssetsManager;

namespace SelleVan.EditingUI
{
	///<summary>
	/// Property template selector for the asset.
	///</summary>
	public class AssetPropertyTemplateSelector : DataTemplateSelector
	{
		#region private fields and functions
		/// <summary>
		/// Shared by all instances and resolved from the first container passed in. A lookup whose
		/// result is not a DataTemplate leaves the field null, so it is retried on the next call.
		/// </summary>
		private static DataTemplate _avFilePropertyTemplate;
		private static DataTemplate _pictureFilePropertyTemplate;
		private static DataTemplate _seamlessAudioPropertyTemplate;
		private static DataTemplate GetAVFilePropertyTemplate(FrameworkElement element)
		{
			if ((_avFilePropertyTemplate) == null)
				_avFilePropertyTemplate = element.FindResource("AVFilePropertyTemplate") as DataTemplate;
			return _avFilePropertyTemplate;
		}
		private static DataTemplate GetPictureFilePropertyTemplate(FrameworkElement element)
		{
			if ((_pictureFilePropertyTemplate) == null)
				_pictureFilePropertyTemplate = element.FindResource("PictureFilePropertyTemplate") as DataTemplate;
			return _pictureFilePropertyTemplate;
		}
		private static DataTemplate GetSeamlessAudioPropertyTemplate(FrameworkElement element)
		{
			if ((_seamlessAudioPropertyTemplate) == null)
				_seamlessAudioPropertyTemplate = element.FindResource("SeamlessAudioPropertyTemplate") as DataTemplate;
			return _seamlessAudioPropertyTemplate;
		}
		#endregion

		#region DataTemplateSelector Members

		///<inheritdocs/>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			FrameworkElement uiContainer = container as FrameworkElement;
			// Only IAssetPreviewer items are handled. Any other item falls through to null.
			IAssetPreviewer previewer = item as IAssetPreviewer;
			if (previewer != null)
			{
				// A media type with no case here also yields null.
				switch (previewer.MediaType)
				{
					case MediaTypes.MEDIATYPE_VIDEO:
					case MediaTypes.MEDIATYPE_AUDIO:
						// Video and audio deliberately share the same cached template.
						return GetAVFilePropertyTemplate(uiContainer);
					case MediaTypes.MEDIATYPE_PICTURE:
						return GetPictureFilePropertyTemplate(uiContainer);
					case MediaTypes.MEDIATYPE_SEAMLESSAUDIO:
						return GetSeamlessAudioPropertyTemplate(uiContainer);
				}
			}
			// A null result means no template is chosen for the item.
			return null;
		}

		#endregion
	}
}
