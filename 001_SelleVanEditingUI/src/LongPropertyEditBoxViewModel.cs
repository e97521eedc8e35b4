/*
 * Links a long property's ValueEditor to the undo history: loading the template attaches its
 * pre-edit and drag handlers, and unloading removes them. A drag opens one history step and sets
 * isPartOfAction, so the inherited Value setter writes into that step instead of starting new
 * ones. When the drag completes, the step is committed and the flag is cleared.
 */
using System.Windows;
using System.Windows.Controls;

using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
	public sealed class LongPropertyEditBoxViewModel : LongPropertyViewModel
	{
		public LongPropertyEditBoxViewModel(FXPropertyLong property, TreeViewItemViewModel propertyEffectItem)
			: base(property, propertyEffectItem)
		{
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		protected override void OnDataTypeUILoaded(object sender)
		{
			FrameworkElement templateElement = sender as FrameworkElement;

			// If the template has no element named ValueEditor, no handlers are attached and every
			// edit goes through the inherited setter on its own.
			ValueEditor valueEditor = templateElement.FindName("ValueEditor") as ValueEditor;
			if (valueEditor != null)
			{
				valueEditor.PreValueEdit += OnPreValueEdit;
				valueEditor.ValueDragStarted += OnValueDragStarted;
				valueEditor.ValueDragCompleted += OnValueDragCompleted;
			}
		}

		protected override void OnDataTypeUIUnLoaded(object sender)
		{
			FrameworkElement templateElement = sender as FrameworkElement;

			ValueEditor valueEditor = templateElement.FindName("ValueEditor") as ValueEditor;
			if (valueEditor != null)
			{
				valueEditor.PreValueEdit -= OnPreValueEdit;
				valueEditor.ValueDragStarted -= OnValueDragStarted;
				valueEditor.ValueDragCompleted -= OnValueDragCompleted;
			}
		}

		private void OnValueDragStarted(object sender, RoutedEventArgs e)
		{
			isPartOfAction = true;

			History.Start("Value", this.GetEffectPropertiesChangedAction(), true);

			this.NotifyStartPropertyChange();
		}

		private void OnValueDragCompleted(object sender, RoutedEventArgs e)
		{
			History.Commit();

			isPartOfAction = false;
		}
    }
}
