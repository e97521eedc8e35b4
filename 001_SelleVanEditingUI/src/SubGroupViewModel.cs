/*
 * A named node that groups asset view models under a category group. It starts expanded, and its
 * title shows only when Name is non-empty. Dispose clears the child list without disposing the
 * children, which are also held in the parent group's own Children.
 */
using System;

using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public class SubGroupViewModel : TreeViewItemViewModel
    {
        public String Name { get; set; }

        public Boolean IsTitleVisibility
        {
            get { return !String.IsNullOrEmpty(Name); }
        }

        public SubGroupViewModel(TreeViewItemViewModel parent)
            : base(parent)
        {
            IsExpanded = true;
        }

        public override String ToString()
        {
            return Name;
        }

        protected override void Dispose(Boolean disposing)
        {
            Children.Clear();
            base.Dispose(disposing);
        }
    }
}
