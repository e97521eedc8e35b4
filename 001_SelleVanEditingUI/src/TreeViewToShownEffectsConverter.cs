/*
 * Turns the selected tree node into the collection the asset list shows, and sorts that collection
 * by media name in the bound direction. The sort is set on the collection's default view, so every
 * binding to the same collection sees it. It is replaced only when it is missing or its direction
 * differs.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;

namespace SelleVan.EditingUI
{
	///<summary>
	/// Converter for converting the data source of treeview to data source of asset list view.
	///</summary>
	///<remarks>
	/// Values are expected to be in format: ( tree view item, ListSortDirection ).
	///</remarks>
	public class TreeViewToShownEffectsConverter : IMultiValueConverter
	{
		///<inheritdocs/>
		public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// No selection means no list source.
			if ( ( values[ 0 ] == DependencyProperty.UnsetValue )
				|| ( values[ 0 ] == null ) )
				return null;

			object item = null;
			if ( values[ 0 ] is CategoryViewModel )
			{
				// A category shows the children of its first group. An empty category yields null,
				// and then no sorting happens.
				if ( ( values[ 0 ] as CategoryViewModel ).Children.Count > 0 )
					item = ( values[ 0 ] as CategoryViewModel ).Children[ 0 ].Children;
			}
			else if ( values[ 0 ] is StaticGroupViewModel )
				item = ( values[ 0 ] as StaticGroupViewModel ).Children;
			else if ( values[ 0 ] is SubGroupViewModel )
				item = ( values[ 0 ] as SubGroupViewModel ).Children;

			// If the direction is unset, the collection is still returned, just without any sort
			// applied.
			if ( ( item != null ) && ( ( values[ 1 ] != DependencyProperty.UnsetValue ) && ( values[ 1 ] != null ) ) )
			{
				// values[1] must be a boxed ListSortDirection, or the cast throws.
				ListSortDirection sortDirec = ( ListSortDirection )values[ 1 ];
				// The explicit cast throws if the default view of this collection is not a
				// ListCollectionView.
				ListCollectionView view = ( ListCollectionView )System.Windows.Data.CollectionViewSource.GetDefaultView( item );
				if ( view != null )
				{
					bool needSetSortDirec = false;

					// Replacing CustomSort re-sorts the view, so an existing MediaNameCompare with
					// the same direction is kept.
					if ( view.CustomSort == null )
					{
						needSetSortDirec = true;
					}
					else
					{
						// A custom sort of some other comparer type is left in place untouched.
						MediaNameCompare mediaNameCompare = view.CustomSort as MediaNameCompare;
						if ( mediaNameCompare != null )
						{
							if ( mediaNameCompare.Direction != sortDirec )
								needSetSortDirec = true;
						}
					}

					if ( needSetSortDirec )
						view.CustomSort = new MediaNameCompare() { Direction = sortDirec };
				}
			}

			return item;
		}
		///<inheritdocs/>
		public object[] ConvertBack( object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			throw new NotImplementedException();
		}
	}
}
