/*
 * Base class for view models that edit an FXPropertyLong. Range and step are read straight from
 * the model, and every Value write goes through the undo history.
 */
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.EditingUI.Properties;

namespace SelleVan.EditingUI
{
	public abstract class LongPropertyViewModel: PropertyBaseViewModel
    {
		public LongPropertyViewModel(FXPropertyLong property, TreeViewItemViewModel propertyEffectItem)
			: base(property, propertyEffectItem)
		{
		}

        public virtual int Max
        {
			get { return (model as FXPropertyLong).Max; }
        }

        public virtual int Min
        {
			get { return (model as FXPropertyLong).Min; }
        }

        public virtual int Step
		{
			get { return (model as FXPropertyLong).Step; }
        }

        public virtual int Value
        {
			get { return (model as FXPropertyLong).Value; }
            set
            {
                // Outside a drag, each distinct write is its own history step. During a drag, a
                // subclass has already opened the step, so the write only updates the model.
                if (Value != value)
                {
                    if (isPartOfAction == false)
                    {
                        History.Start("Value", this.GetEffectPropertiesChangedAction(), true);

                        this.NotifyStartPropertyChange();
                    }

					(model as FXPropertyLong).Value = value;

                    if (isPartOfAction == false)
                    {
                        History.Commit();
                    }
                }
            }
        }
    }
}
