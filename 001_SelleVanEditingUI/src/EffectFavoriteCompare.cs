/*
 * Compares two asset view models for sorting: equal favourite marks fall back to ascending name
 * order, otherwise the favourite mark decides, reversed when Direction is Descending.
 */
using System.Collections;
using System.ComponentModel;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Orders effects by their favourite mark (favourites first when descending), then by name.
    /// </summary>
    class EffectFavoriteCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            AssetViewModel asset1 = x as AssetViewModel;
            AssetViewModel asset2 = y as AssetViewModel;
            if (asset1 == null || asset2 == null)
            {
                return -1;
            }
            if (asset1.IsFavorite == asset2.IsFavorite)
            {
                return EffectNameCompare.Compare(asset1, asset2, ListSortDirection.Ascending);
            }
            int result = asset1.IsFavorite ? 1 : -1;
            // A favourite x against a plain y gives 1, so ascending or null Direction puts
            // favourites last and Descending puts them first.
            return Direction == ListSortDirection.Descending ? -result : result;
        }

        public ListSortDirection? Direction
        {
            get;
            set;
        }
    }
}
