/*
 * Shows a long property as a combo box whose items are every integer from the inherited Min to
 * Max, built once at construction.
 */
using System.Collections.Generic;
using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    public sealed class LongPropertyComboBoxViewModel : LongPropertyViewModel
    {
        List<int> items = new List<int>();

        public LongPropertyComboBoxViewModel(FXPropertyLong property, TreeViewItemViewModel propertyEffectItem)
            : base(property, propertyEffectItem)
        {
            GenerateItems();
        }

        public List<int> Items
        {
            get { return items; }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void GenerateItems()
        {
            // The range is inclusive: Min 2 and Max 5 give 2, 3, 4, 5, and a Max below Min leaves
            // the list empty. Later changes to the bounds do not rebuild the list.
            for (int i = Min; i <= Max; i++)
            {
                items.Add(i);
            }
        }
    }
}
