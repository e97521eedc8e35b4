using System.ComponentModel;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Orders library items by their shown names, numbers inside the names compared as numbers.
    /// </summary>
    public class EffectNameCompare
    {
        public static int Compare(AssetViewModel x, AssetViewModel y, ListSortDirection? direction)
        {
            return NumericStringCompare.Compare(x.Name, y.Name, direction);
        }
    }
}
