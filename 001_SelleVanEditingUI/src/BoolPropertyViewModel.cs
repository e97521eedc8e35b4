/*
 * Binds a boolean effect property to a check box. Each change of Value is wrapped in its own
 * history entry. The base class's mouse-down handler is attached to the "BoolCheckBox" toggle
 * while the UI is loaded and detached on unload.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using SelleVan.Common;
using SelleVan.Editing;


namespace SelleVan.EditingUI
{
	public sealed class BoolPropertyViewModel : PropertyBaseViewModel
	{
		public BoolPropertyViewModel(FXPropertyBool property, TreeViewItemViewModel propertyEffectItem)
			: base(property, propertyEffectItem)
		{
		}

		public bool Value
		{
			get { return ((FXPropertyBool)model).Value;}
			set
			{
				// Writes equal to the current value are dropped, so no empty history entry is
				// recorded.
				if (Value != value)
				{
					History.Start("Value", GetEffectPropertiesChangedAction(), true);
					NotifyStartPropertyChange();
					((FXPropertyBool)model).Value = value;
					History.Commit(); 
				}
			}
		}

		/// <summary>
		/// If the template has no "BoolCheckBox" toggle button, the mouse-down handler is simply
		/// not attached.
		/// </summary>
		protected override void OnDataTypeUILoaded(object sender)
		{
			var valueSlider = ((FrameworkElement)sender).FindName("BoolCheckBox") as ToggleButton;
			if (valueSlider != null)
			{
				valueSlider.PreviewMouseLeftButtonDown += this.toggleButton_PreviewMouseLeftButtonDown;
			}
		}

		protected override void OnDataTypeUIUnLoaded(object sender)
		{
			var valueSlider = ((FrameworkElement)sender).FindName("BoolCheckBox") as ToggleButton;
			if (valueSlider != null)
			{
				valueSlider.PreviewMouseLeftButtonDown -= this.toggleButton_PreviewMouseLeftButtonDown;
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
