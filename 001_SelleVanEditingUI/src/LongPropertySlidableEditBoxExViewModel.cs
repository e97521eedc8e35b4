using System.Windows;
using SelleVan.Editing;
using SelleVan.Common;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
	/// <summary>
	/// The class implementes a view model that corresponds to a long property containing a slidable control that loads its data in Ex (out of memory) mode.
	/// </summary>
	public sealed class LongPropertySlidableEditBoxExViewModel : LongPropertyViewModel
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="property">An <see cref="FXPropertyLong"/></param>
		public LongPropertySlidableEditBoxExViewModel(FXPropertyLong property, TreeViewItemViewModel propertyEffectItem)
			: base(property, propertyEffectItem)
		{
		}

		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing">true if disposing, false otherwise</param>
		protected override void Dispose(bool disposing) 
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Subscribes for messages.
		/// </summary>
		/// <param name="sender">The sender offering the data type Ui.</param>
		protected override void OnDataTypeUILoaded(object sender)
		{
			// Handlers attach only if the loaded UI has an element named "ValueEditor" of type
			// ValueEditor; otherwise drags are not grouped.
			ValueEditor editBox = (sender as FrameworkElement).FindName( "ValueEditor" ) as ValueEditor;

			if(editBox != null)
			{	
				editBox.PreValueEdit += OnPreValueEdit;
				editBox.ValueDragStarted += OnValueDragStarted;
				editBox.ValueDragCompleted += OnValueDragCompleted;
			}
		}

		/// <summary>
		/// Unsubscribes.
		/// </summary>
		/// <param name="sender">The sender sending the data type unsubscribe message.</param>
		protected override void OnDataTypeUIUnLoaded(object sender)
		{
			ValueEditor editBox = (sender as FrameworkElement).FindName( "ValueEditor" ) as ValueEditor;

			if(editBox != null)
			{	
				// Must detach exactly the handlers attached on load, so an unloaded editor no
				// longer calls into this view model.
				editBox.PreValueEdit -= OnPreValueEdit;
				editBox.ValueDragStarted -= OnValueDragStarted;
				editBox.ValueDragCompleted -= OnValueDragCompleted;
			}
		}

		private void OnValueDragStarted(object sender, RoutedEventArgs e)
		{
			// The flag is set before the history action opens and is cleared only after it
			// commits, so every value change during the drag belongs to one action.
			isPartOfAction = true;

			// Opens one history action named "Value", so all slider changes up to drag completion
			// undo as a single step.
			History.Start("Value", GetEffectPropertiesChangedAction(), true );

			NotifyStartPropertyChange();
		}

		private void OnValueDragCompleted(object sender, RoutedEventArgs e)
		{
			History.Commit();
			isPartOfAction = false;
		}
	}
}
