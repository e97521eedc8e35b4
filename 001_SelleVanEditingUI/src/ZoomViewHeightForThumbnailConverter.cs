using System;
using System.Windows;
using System.Windows.Data;
using SelleVan.EditingUI;
using System.Globalization;


namespace SelleVan.EditingUI
{
	/// <summary>
	/// Converter for determining the height of the zoom view according to the width of the zoom view, width and height of thumbnail image and the current resolution.
	/// </summary>
	/// <remarks>values is expected to be an array of 5 objects: ASSETS_VIEW_MODE, ZOOM_VIEW_WIDTH, THUMBNAIL_WIDTH, THUMBNAIL_HEIGHT, SCALE_FACTOR_STEP.</remarks>
	public class ZoomViewHeightForThumbnailConverter : IMultiValueConverter
	{
		///<inheritdocs/>
		public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// Any cast or conversion failure inside the try yields 0 instead of an exception
			// reaching the binding.
			try
			{
				AssetsViewMode mode = (AssetsViewMode)values[ 0 ];
				double viewModeFactor = 1.0;
				switch ( mode )
				{
					case AssetsViewMode.SmallThumbnailMode:
						viewModeFactor = 0.75;
						break;
					default:
						viewModeFactor = 1.0;
						break;
				}

				// A scale factor step of 3 or more overrides everything else and fixes the height
				// at 60, ignoring view mode and thumbnail size.
				if ( ( values[ 4 ] != DependencyProperty.UnsetValue )
					&& ( values[ 4 ] != null )
					&& ( (int)values[ 4 ] >= 3 ) )
					return 60;
				else if ( ( values[ 2 ] == DependencyProperty.UnsetValue )
					|| ( values[ 2 ] == null ) )
					return System.Convert.ToDouble( values[ 1 ], System.Globalization.CultureInfo.InvariantCulture ) * viewModeFactor;
				// Fallback height of 120 is returned when view width, thumbnail width or thumbnail
				// height is unset or null.
				int height = 120;
				if ( ( values[ 1 ] == DependencyProperty.UnsetValue )
					|| ( values[ 1 ] == null )
					|| ( values[ 2 ] == DependencyProperty.UnsetValue )
					|| ( values[ 2 ] == null )
					|| ( values[ 3 ] == DependencyProperty.UnsetValue )
					|| ( values[ 3 ] == null ) )
					return height;


				// These are unboxing casts, so the bound values must be exactly double, double and
				// int; any other boxed type throws and ends in the catch returning 0.
				double viewWidth = (double)values[ 1 ];
				double thuHeight = (double)values[ 3 ];
				int    thuWidth = (int)values[ 2 ];

				// Example: thumbnail width 160, thumbnail height 90, view width 200 gives (160 *
				// 90) / 200 - 6 = 66.
				height = (int)( ( thuWidth * thuHeight ) / viewWidth ) - 6;

				if ( viewWidth > thuHeight )
					return height;

				// Otherwise the height follows a 256:192 (4:3) ratio of the thumbnail width, e.g.
				// width 128 gives 96.
				return (thuWidth / 256.0) * 192.0;
			}
			catch
			{
				return 0;
			}
		}

		///<inheritdocs/>
		public object[] ConvertBack( object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			throw new NotImplementedException();
		}
	}
}
