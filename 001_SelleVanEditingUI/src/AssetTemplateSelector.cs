/*
 * Chooses the list template for an asset from its media type. For video and pictures, it also
 * checks whether the item is a file asset flagged as a sample. The five templates are resolved
 * lazily from the container's resources and cached in static fields.
 */
using System.Windows;
using System.Windows.Controls;
using SelleVan.AssetsManager;

namespace SelleVan.EditingUI
{
	///<summary>
	/// Template selector for the asset.
	///</summary>
	public class AssetTemplateSelector : DataTemplateSelector
	{
		/// <summary>
		/// Static caches shared across instances. Each is set by the first successful lookup and
		/// reused after that.
		/// </summary>
		private static DataTemplate _SampleVideoFileTemplate;
		private static DataTemplate _VideoFileTemplate;
		private static DataTemplate _AudioFileTemplate;
		private static DataTemplate _SamplePictureFileTemplate;
		private static DataTemplate _PictureFileTemplate;

		///<inheritdocs/>
		public override DataTemplate SelectTemplate( object item, DependencyObject container )
		{
			AssetViewModel asset = item as AssetViewModel;
			// This is null for assets that are not FileAssetViewModel, which sends them to the
			// plain, non-sample templates.
			FileAssetViewModel file = item as FileAssetViewModel;
			FrameworkElement uiContainer = container as FrameworkElement;
			if ( ( asset != null ) && ( uiContainer != null ) )
			{
				switch ( asset.Type )
				{
					case MediaTypes.MEDIATYPE_VIDEO:
						// A sub-clip is no file asset: it takes the plain video template.
						if((file != null) && file.IsSampleFile)
						{
						if ((_SampleVideoFileTemplate) == null)
							_SampleVideoFileTemplate = uiContainer.FindResource("SampleVideoFileTemplate") as DataTemplate;
						return _SampleVideoFileTemplate;
						}
						else	
						{
						if ((_VideoFileTemplate) == null)
							_VideoFileTemplate = uiContainer.FindResource("VideoFileTemplate") as DataTemplate;
						return _VideoFileTemplate;
						}
					// Seamless audio reuses the audio template and has no sample variant.
					case MediaTypes.MEDIATYPE_AUDIO:
					case MediaTypes.MEDIATYPE_SEAMLESSAUDIO:
						if ((_AudioFileTemplate) == null)
							_AudioFileTemplate = uiContainer.FindResource("AudioFileTemplate") as DataTemplate;
						return _AudioFileTemplate;
					case MediaTypes.MEDIATYPE_PICTURE:
						// Same rule as for video: only a file asset flagged as a sample gets the
						// sample template.
						if((file != null) && file.IsSampleFile) 
						{                        
						if ((_SamplePictureFileTemplate) == null)
							_SamplePictureFileTemplate = uiContainer.FindResource("SamplePictureFileTemplate") as DataTemplate;
						return _SamplePictureFileTemplate;
						}
						else
						{
						if ((_PictureFileTemplate) == null)
							_PictureFileTemplate = uiContainer.FindResource("PictureFileTemplate") as DataTemplate;
						return _PictureFileTemplate;
						}
				}
			}
			// Reached for non-asset items, non-FrameworkElement containers, or media types without
			// a case.
			return null;
		}
	}
}
