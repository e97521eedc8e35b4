/*
 * Binds one FXPropertyDouble to a template with a ValueEditor and a slider whose thumb is named
 * sliderThumb. Drags from either source open one undo transaction named "Value" when they start
 * and commit it when they end. In between, isPartOfAction makes the Value writes skip their own
 * Start/Commit, so a whole drag becomes one history entry. Template load attaches the handlers and
 * unload removes them.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
	public sealed class DoublePropertyEditBoxSliderViewModel : DoublePropertyViewModel
	{
		#region Constructors

		public DoublePropertyEditBoxSliderViewModel(FXPropertyDouble property, TreeViewItemViewModel propertyEffectItem)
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
			FrameworkElement dataUITemplate = (FrameworkElement)sender;

			//add event handling on editor value changings
			ValueEditor valueEditor = dataUITemplate.FindName("ValueEditor") as ValueEditor;
			if (valueEditor != null)
			{
				valueEditor.PreValueEdit += new RoutedEventHandler(this.OnPreValueEdit);
				valueEditor.ValueDragStarted += new RoutedEventHandler(this.OnValueDragStarted);
				valueEditor.ValueDragCompleted += new RoutedEventHandler(this.OnValueDragCompleted);
			}

			//Add event handling on sliderl thumb drag events
			Thumb sliderThumb = dataUITemplate.FindChildByName("sliderThumb") as Thumb;
			// The thumb is looked up with FindChildByName rather than FindName. If it is missing
			// or isn't a Thumb, only the ValueEditor is wired, and Value writes from the slider
			// each become their own transaction.
			if (sliderThumb != null)
			{
				sliderThumb.DragStarted += new DragStartedEventHandler(this.sliderThumb_DragStarted);
				sliderThumb.DragCompleted += new DragCompletedEventHandler(this.sliderThumb_DragCompleted);
			}
		}

		protected override void OnDataTypeUIUnLoaded(object sender)
		{
			FrameworkElement dataUITemplate = (FrameworkElement)sender;

			//remove event handling on editor value changings
			ValueEditor valueEditor = dataUITemplate.FindName("ValueEditor") as ValueEditor;
			if (valueEditor != null)
			{
				valueEditor.PreValueEdit -= new RoutedEventHandler(this.OnPreValueEdit);
				valueEditor.ValueDragStarted -= new RoutedEventHandler(this.OnValueDragStarted);
				valueEditor.ValueDragCompleted -= new RoutedEventHandler(this.OnValueDragCompleted);
			}

			//remove event handling on sliderl thumb drag events
			Thumb sliderThumb = dataUITemplate.FindChildByName("sliderThumb") as Thumb;
			if (sliderThumb != null)
			{
				sliderThumb.DragStarted -= new DragStartedEventHandler(this.sliderThumb_DragStarted);
				sliderThumb.DragCompleted -= new DragCompletedEventHandler(this.sliderThumb_DragCompleted);
			}
		}

		#endregion Overridden methods

		#region Button Events

		/// <summary>
		/// Editor drags and thumb drags use the same steps: set the flag, open the "Value"
		/// transaction, then notify.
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

		#endregion Button Events

		#region Slider Thumb Events

		/// <summary>
		/// Thumb drags raise their own event argument types, so they need separate handlers, but
		/// they do the same as OnValueDragStarted.
		/// </summary>
		void sliderThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			isPartOfAction = true;

			this.History.Start("Value", this.GetEffectPropertiesChangedAction(), true);
			this.NotifyStartPropertyChange();
		}

		/// <summary>
		/// Commits the thumb drag's one transaction and clears the flag so later writes stand alone
		/// again.
		/// </summary>
		void sliderThumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			this.History.Commit();
			isPartOfAction = false;
		}

		#endregion Slider Thumb Events
	}
}
