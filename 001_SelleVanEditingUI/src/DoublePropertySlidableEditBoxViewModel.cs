/*
 * Binds one FXPropertyDouble to a template with a single ValueEditor named ValueEditor. Load
 * attaches the base pre-edit handler and the drag handlers; a drag opens one undo transaction when
 * it starts and commits it when it ends, and isPartOfAction makes the Value writes in between join
 * it. Unload removes the same handlers.
 */
using System.Windows;

using SelleVan.Common;

using SelleVan.Editing;

namespace SelleVan.EditingUI
{
	public sealed class DoublePropertySlidableEditBoxViewModel : DoublePropertyViewModel
	{
		#region Constructors

		public DoublePropertySlidableEditBoxViewModel(FXPropertyDouble property, TreeViewItemViewModel propertyEffectItem)
			: base(property, propertyEffectItem)
		{
		}

		#endregion Constructors

		#region IDisposable

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion IDisposable

		#region Overriden methods

		protected override void OnDataTypeUILoaded(object sender)
		{
			// If the editor is missing or of another type, nothing is wired, and each Value write
			// then gets its own transaction.
			ValueEditor valueEditor = ((FrameworkElement)sender).FindName("ValueEditor") as ValueEditor;
			if (valueEditor != null)
			{
				valueEditor.PreValueEdit += new RoutedEventHandler(this.OnPreValueEdit);
				valueEditor.ValueDragStarted += new RoutedEventHandler(this.OnValueDragStarted);
				valueEditor.ValueDragCompleted += new RoutedEventHandler(this.OnValueDragCompleted);
			}
		}

		protected override void OnDataTypeUIUnLoaded(object sender)
		{
			ValueEditor valueEditor = ((FrameworkElement)sender).FindName("ValueEditor") as ValueEditor;
			if (valueEditor != null)
			{
				valueEditor.PreValueEdit -= new RoutedEventHandler(this.OnPreValueEdit);
				valueEditor.ValueDragStarted -= new RoutedEventHandler(this.OnValueDragStarted);
				valueEditor.ValueDragCompleted -= new RoutedEventHandler(this.OnValueDragCompleted);
			}
		}

		#endregion Overriden methods

		#region Editor Events

		/// <summary>
		/// Sets the flag before Start, so the Value setter in DoublePropertyViewModel treats the
		/// writes that follow as part of this drag.
		/// </summary>
		private void OnValueDragStarted(object sender, RoutedEventArgs e)
		{
			isPartOfAction = true;

			this.History.Start("Value", this.GetEffectPropertiesChangedAction(), true);
			this.NotifyStartPropertyChange();
		}

		private void OnValueDragCompleted(object sender, RoutedEventArgs e)
		{
			this.History.Commit();
			isPartOfAction = false;
		}

		#endregion Editor Events
	}
}
