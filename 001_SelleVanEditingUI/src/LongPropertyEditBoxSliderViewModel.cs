/*
 * Connects a long property's template, which may hold both a ValueEditor and a slider thumb, to
 * the undo history. Loading the template attaches handlers to whichever of the two is found, and
 * unloading detaches them. Each drag from either control opens one history step when it starts. It
 * also sets isPartOfAction so the inherited Value setter adds each intermediate value to that
 * step, and the step is committed when the drag ends.
 */
using System.Windows;
using System.Windows.Controls;

using SelleVan.Common;
using SelleVan.Editing;
using SysPrims=System.Windows.Controls.Primitives;

namespace SelleVan.EditingUI
{
	public sealed class LongPropertyEditBoxSliderViewModel : LongPropertyViewModel
    {
		public LongPropertyEditBoxSliderViewModel(FXPropertyLong property, TreeViewItemViewModel propertyEffectItem)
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

			// The edit box is found through FindName and the thumb through FindChildByName. A
			// missing element is skipped, and its changes then go through the setter one step at a
			// time.
			ValueEditor valueEditor = templateElement.FindName("ValueEditor") as ValueEditor;
			if (valueEditor != null)
			{
				valueEditor.PreValueEdit += OnPreValueEdit;
				valueEditor.ValueDragStarted += OnValueDragStarted;
				valueEditor.ValueDragCompleted += OnValueDragCompleted;
			}

			var thumb = templateElement.FindChildByName("sliderThumb") as SysPrims.Thumb;
			if (thumb != null)
			{
				thumb.DragStarted += sliderThumb_DragStarted;
				thumb.DragCompleted += sliderThumb_DragCompleted;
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

			var thumb = templateElement.FindChildByName("sliderThumb") as SysPrims.Thumb;
			if (thumb != null)
			{
				thumb.DragStarted -= sliderThumb_DragStarted;
				thumb.DragCompleted -= sliderThumb_DragCompleted;
			}
		}

		/// <summary>
		/// A value-editor drag becomes one history step labelled "Value". The completed handler
		/// below commits it.
		/// </summary>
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

		/// <summary>
		/// Thumb drags follow the same start, flag and commit sequence as value-editor drags, so
		/// either control produces one history step per drag.
		/// </summary>
		private void sliderThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
		{
			isPartOfAction = true;

			History.Start("Value", this.GetEffectPropertiesChangedAction(), true);

			this.NotifyStartPropertyChange();
		}

		private void sliderThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
		{
			History.Commit();

			isPartOfAction = false;
		}
    }
}
