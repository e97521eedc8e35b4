/*
 * Exposes an FXPropertyEnum's int Value and its Items list for binding, and records every Value
 * change as its own undo transaction.
 */
using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
	public sealed class EnumPropertyViewModel : PropertyBaseViewModel
	{
		public EnumPropertyViewModel(FXPropertyEnum property, TreeViewItemViewModel propertyEffectItem)
			: base(property, propertyEffectItem)
		{
		}

		#region Public Properties

		public int Value
		{
			get { return (this.model as FXPropertyEnum).Value; }
            set
            {
                // Unlike the double view models, this setter doesn't check isPartOfAction. Each
                // differing write always makes one Start, one NotifyStartPropertyChange and one
                // Commit, and an equal value does nothing.
                if (Value != value)
                {
                    this.History.Start("Value", this.GetEffectPropertiesChangedAction(), true);
                    this.NotifyStartPropertyChange();

                    (this.model as FXPropertyEnum).Value = value;

                    this.History.Commit();
                }
            }
		}

		public System.Collections.Generic.List<string> Items
		{
			get { return (this.model as FXPropertyEnum).Items; }
		}

		#endregion Public Properties

		#region IDisposable

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion IDisposable
	}
}
