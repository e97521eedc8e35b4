/*
 * Base class for the double-valued property view models. It exposes the model's Min, Max and
 * Value, casting the base model to FXPropertyDouble on each access, and records each Value change
 * in the undo history, unless a subclass's drag handler has set isPartOfAction.
 */
using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
	public abstract class DoublePropertyViewModel : PropertyBaseViewModel
	{
		public DoublePropertyViewModel(FXPropertyDouble property, TreeViewItemViewModel propertyEffectItem)
			: base(property, propertyEffectItem)
		{
		}

		#region Public properties

		public virtual double Max
		{
			get { return (this.model as FXPropertyDouble).Max; }
		}

		public virtual double Min
		{
			get { return (this.model as FXPropertyDouble).Min; }
		}

		public virtual double Value
		{
			get { return (this.model as FXPropertyDouble).Value; }
			set
			{
				// An equal value skips both the write and the history. Outside a drag, each change
				// is its own Start/Commit pair; inside one, the drag's transaction covers it.
				if (this.Value != value)
				{
					if (!this.isPartOfAction)
					{
						this.History.Start("Value", this.GetEffectPropertiesChangedAction(), true);
						this.NotifyStartPropertyChange();
					}					

					(this.model as FXPropertyDouble).Value = value;

					if (!this.isPartOfAction)
					{
						this.History.Commit();
					}
				}
			}
		}

		#endregion Public properties
	}
}
