/*
 * Shows a frame-type effect property in the editing UI. The selected index and the list of choices
 * are read straight from the wrapped FXPropertyFrame model, and each change of index is recorded
 * as one undoable history step.
 */
using System.Collections;
using System.Collections.Generic;
using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    public sealed class FramePropertyViewModel : PropertyBaseViewModel
    {
        public FramePropertyViewModel(FXPropertyFrame property, TreeViewItemViewModel propertyEffectItem)
            : base(property, propertyEffectItem)
        {
        }

        public int ValueIndex
        {
            get { return ((FXPropertyFrame)model).ValueIndex; }
            set
            {
                // Setting the current index again returns early, so no empty history step is
                // recorded.
                if (ValueIndex != value)
                {
                    History.Start("ValueIndex", this.GetEffectPropertiesChangedAction(), true);

                    this.NotifyStartPropertyChange();
                    ((FXPropertyFrame)model).ValueIndex = value;
                    History.Commit();
                }
            }
        }

        public IList<string> Items
        {
            get { return (model as FXPropertyFrame).Items; }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
