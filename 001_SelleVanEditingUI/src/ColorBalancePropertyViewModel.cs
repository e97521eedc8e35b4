/*
 * Exposes a colour-balance effect, whose four properties are an auto-balance flag and red, green
 * and blue integers, as separate bindable names, limits, steps and values. Each setter writes
 * straight to the effect property. The red, green and blue setters record a history entry only
 * outside a drag. The thumb drag handlers open one entry per drag and commit it when the drag
 * ends, using the shared isPartOfAction flag. Listeners on the four model properties translate
 * their "Value" notifications into the matching view-model property names, so bindings also
 * refresh on changes made outside this view model.
 */
using System.Windows;
using SelleVan.Common;
using SelleVan.Editing;
using System.ComponentModel;
using SelleVan.NVResources;
using System.Windows.Controls.Primitives;
using SelleVan.Utilities.UndoRedo;
using System.Windows.Controls;


namespace SelleVan.EditingUI
{
	public sealed class ColorBalancePropertyViewModel : PropertyBaseViewModel
	{
		/// <summary>
		/// Source of all state. Properties[0] is cast to FXPropertyBool and Properties[1] to [3] to
		/// FXPropertyLong, so the effect must have at least four properties in that order.
		/// </summary>
		private EffectItemViewModel effectItem;

		/// <summary>
		/// Subscribes to all four properties now; OnDataTypeUILoaded removes and re-adds the same
		/// handlers, so each stays attached only once.
		/// </summary>
		public ColorBalancePropertyViewModel(EffectItemViewModel effectItem, TreeViewItemViewModel propertyEffectItem)
			: base(propertyEffectItem)
		{
			this.effectItem = effectItem;
			((FXPropertyBool)effectItem.EffectProperty.Properties[0]).PropertyChanged += PropertyAutoBalance_PropertyChanged;
			((FXPropertyLong)effectItem.EffectProperty.Properties[1]).PropertyChanged += PropertyRed_PropertyChanged;
			((FXPropertyLong)effectItem.EffectProperty.Properties[2]).PropertyChanged += PropertyGreen_PropertyChanged;
			((FXPropertyLong)effectItem.EffectProperty.Properties[3]).PropertyChanged += PropertyBlue_PropertyChanged;
		}

		public string AutoBalanceName
		{
			// The model's display name with a colon appended for use as a label.
			get { return ((FXPropertyBool)effectItem.EffectProperty.Properties[0]).Name + ":"; }
		}

		public bool AutoBalanceValue
		{
			get{ return ((FXPropertyBool)effectItem.EffectProperty.Properties[0]).Value; }
			set
			{
				// No drag path exists for the check box, so every toggle is a separate history
				// entry.
				if ( AutoBalanceValue != value )
				{
					History.Start("AutoBalanceValue", GetEffectPropertiesChangedAction(), true);
					NotifyStartPropertyChange();
					((FXPropertyBool)effectItem.EffectProperty.Properties[0]).Value = value;
					History.Commit();
				}
			}
		}

		public string RedName
		{
			get { return ((FXPropertyLong)effectItem.EffectProperty.Properties[1]).Name + ":";	}
		}

		/// <summary>
		/// Minimum, maximum and step come straight from the model property, so the slider range is
		/// whatever the effect defines.
		/// </summary>
		public int RedMax
		{
			get{ return ((FXPropertyLong)effectItem.EffectProperty.Properties[1]).Max; }
		}

		public int RedMin
		{
			get{ return ((FXPropertyLong)effectItem.EffectProperty.Properties[1]).Min; }
		}

		public int RedStep
		{
			get { return ((FXPropertyLong)effectItem.EffectProperty.Properties[1]).Step; }
		}

		public int RedValue
		{
			get { return ((FXPropertyLong)effectItem.EffectProperty.Properties[1]).Value; }
			set
			{
				// Equal values are ignored, so a slider that rewrites the current value records
				// nothing.
				if( RedValue != value)
				{
					// During a thumb drag, the drag handler has already opened the entry; writing
					// here without Start and Commit folds every intermediate value into that
					// single entry.
					if (!isPartOfAction)
					{
						History.Start("RedValue", GetEffectPropertiesChangedAction(), true);
						NotifyStartPropertyChange();
					}
					((FXPropertyLong)effectItem.EffectProperty.Properties[1]).Value = value;
					if (!isPartOfAction)
					{
						History.Commit();
					}
				}
			}
		}

		public string GreenName
		{
			get { return ((FXPropertyLong)effectItem.EffectProperty.Properties[2]).Name + ":";	}
		}

		public int GreenMax
		{
			get{ return ((FXPropertyLong)effectItem.EffectProperty.Properties[2]).Max; }
		}

		public int GreenMin
		{
			get{ return ((FXPropertyLong)effectItem.EffectProperty.Properties[2]).Min; }
		}

		public int GreenStep
		{
			get { return ((FXPropertyLong)effectItem.EffectProperty.Properties[2]).Step; }
		}

		public int GreenValue
		{
			get { return ((FXPropertyLong)effectItem.EffectProperty.Properties[2]).Value; }
			set
			{
				// Same flow as RedValue, applied to property index 2.
				if (GreenValue != value)
				{
					if (!isPartOfAction)
					{
						History.Start("GreenValue", GetEffectPropertiesChangedAction(), true);
						NotifyStartPropertyChange();
					}
					((FXPropertyLong)effectItem.EffectProperty.Properties[2]).Value = value;
					if (!isPartOfAction)
					{
						History.Commit();
					}
				}
			}
		}

		public string BlueName
		{
			get { return ((FXPropertyLong)effectItem.EffectProperty.Properties[3]).Name + ":"; }
		}

		public int BlueMax
		{
			get { return ((FXPropertyLong)effectItem.EffectProperty.Properties[3]).Max; }
		}

		public int BlueMin
		{
			get { return ((FXPropertyLong)effectItem.EffectProperty.Properties[3]).Min; }
		}

		public int BlueStep
		{
			get { return ((FXPropertyLong)effectItem.EffectProperty.Properties[3]).Step; }
		}

		public int BlueValue
		{
			get { return ((FXPropertyLong)effectItem.EffectProperty.Properties[3]).Value; }
			set
			{
				// Same flow as RedValue, applied to property index 3.
				if (BlueValue != value)
				{
					if (!isPartOfAction)
					{
						History.Start("BlueValue", GetEffectPropertiesChangedAction(), true);
						NotifyStartPropertyChange();
					}
					((FXPropertyLong)effectItem.EffectProperty.Properties[3]).Value = value;
					if (!isPartOfAction)
					{
						History.Commit();
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Hooks each of the three sliders' thumb drags so a drag is grouped into one history
		/// entry, then re-registers the four model listeners.
		/// </summary>
		protected override void OnDataTypeUILoaded(object sender)
		{
			FrameworkElement ui = (FrameworkElement)sender;
			var autoBalanceNameCheckBox = ui.FindName("AutoBalanceNameCheckBox") as ToggleButton;
			if (autoBalanceNameCheckBox != null)
			{
				 autoBalanceNameCheckBox.PreviewMouseLeftButtonDown += this.toggleButton_PreviewMouseLeftButtonDown; 
			}

			var valueRedSlider = ui.FindName("RedValueSlider") as FrameworkElement;
			Thumb redtumb = null;
			if (valueRedSlider != null)
			{
				// The thumb is searched inside its own slider, so each colour hooks up only
				// its own "sliderThumb".
				redtumb = valueRedSlider.FindChildByName("sliderThumb") as Thumb;
			}
			// If the slider or its thumb is not found, no drag grouping is attached, and each
			// value change during a drag then records its own entry through the setter.
			if (redtumb != null)
			{
				redtumb.DragStarted += this.redSliderThumb_DragStarted;
				redtumb.DragCompleted += this.redSliderThumb_DragCompleted;
			}

			var valueGreenSlider = ui.FindName("GreenValueSlider") as FrameworkElement;
			Thumb greentumb = null;
			if (valueGreenSlider != null)
			{
				greentumb = valueGreenSlider.FindChildByName("sliderThumb") as Thumb;
			}
			if (greentumb != null)
			{
				greentumb.DragStarted += this.greenSliderThumb_DragStarted;
				greentumb.DragCompleted += this.greenSliderThumb_DragCompleted;
			}

			var valueBlueSlider = ui.FindName("BlueValueSlider") as FrameworkElement;
			Thumb bluetumb = null;
			if (valueBlueSlider != null)
			{
				bluetumb = valueBlueSlider.FindChildByName("sliderThumb") as Thumb;
			}
			if (bluetumb != null)
			{
				bluetumb.DragStarted += this.blueSliderThumb_DragStarted;
				bluetumb.DragCompleted += this.blueSliderThumb_DragCompleted;
			}

			((FXPropertyBool)effectItem.EffectProperty.Properties[0]).PropertyChanged -= PropertyAutoBalance_PropertyChanged;
			((FXPropertyLong)effectItem.EffectProperty.Properties[1]).PropertyChanged -= PropertyRed_PropertyChanged;
			((FXPropertyLong)effectItem.EffectProperty.Properties[2]).PropertyChanged -= PropertyGreen_PropertyChanged;
			((FXPropertyLong)effectItem.EffectProperty.Properties[3]).PropertyChanged -= PropertyBlue_PropertyChanged;
			((FXPropertyBool)effectItem.EffectProperty.Properties[0]).PropertyChanged += PropertyAutoBalance_PropertyChanged;
			((FXPropertyLong)effectItem.EffectProperty.Properties[1]).PropertyChanged += PropertyRed_PropertyChanged;
			((FXPropertyLong)effectItem.EffectProperty.Properties[2]).PropertyChanged += PropertyGreen_PropertyChanged;
			((FXPropertyLong)effectItem.EffectProperty.Properties[3]).PropertyChanged += PropertyBlue_PropertyChanged;
		}

		/// <summary>
		/// Detaches the check-box, thumb and model handlers symmetrically with the load step; after
		/// this the view model no longer raises change notifications for model edits.
		/// </summary>
		protected override void OnDataTypeUIUnLoaded(object sender)
		{
			FrameworkElement ui = (FrameworkElement)sender;
			var autoBalanceNameCheckBox = ui.FindName("AutoBalanceNameCheckBox") as ToggleButton;
			if (autoBalanceNameCheckBox != null)
			{
				autoBalanceNameCheckBox.PreviewMouseLeftButtonDown -= this.toggleButton_PreviewMouseLeftButtonDown;
			}
			var valueRedSlider = ui.FindName("RedValueSlider") as FrameworkElement;
			Thumb redtumb = null;
			if (valueRedSlider != null)
			{
				redtumb = valueRedSlider.FindChildByName("sliderThumb") as Thumb;
			}
			if (redtumb != null)
			{
				redtumb.DragStarted -= this.redSliderThumb_DragStarted;
				redtumb.DragCompleted -= this.redSliderThumb_DragCompleted;
			}

			var valueGreenSlider = ui.FindName("GreenValueSlider") as FrameworkElement;
			Thumb greentumb = null;
			if (valueGreenSlider != null)
			{
				greentumb = valueGreenSlider.FindChildByName("sliderThumb") as Thumb;
			}
			if (greentumb != null)
			{
				greentumb.DragStarted -= this.greenSliderThumb_DragStarted;
				greentumb.DragCompleted -= this.greenSliderThumb_DragCompleted;
			}

			var valueBlueSlider = ui.FindName("BlueValueSlider") as FrameworkElement;
			Thumb bluetumb = null;
			if (valueBlueSlider != null)
			{
				bluetumb = valueBlueSlider.FindChildByName("sliderThumb") as Thumb;
			}
			if (bluetumb != null)
			{
				bluetumb.DragStarted -= this.blueSliderThumb_DragStarted;
				bluetumb.DragCompleted -= this.blueSliderThumb_DragCompleted;
			}

			((FXPropertyBool)effectItem.EffectProperty.Properties[0]).PropertyChanged -= PropertyAutoBalance_PropertyChanged;
			((FXPropertyLong)effectItem.EffectProperty.Properties[1]).PropertyChanged -= PropertyRed_PropertyChanged;
			((FXPropertyLong)effectItem.EffectProperty.Properties[2]).PropertyChanged -= PropertyGreen_PropertyChanged;
			((FXPropertyLong)effectItem.EffectProperty.Properties[3]).PropertyChanged -= PropertyBlue_PropertyChanged;
		}

		/// <summary>
		/// All three colours share one isPartOfAction flag, so the code assumes only one thumb is
		/// dragged at a time.
		/// </summary>
		private void redSliderThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			this.isPartOfAction = true;
			History.Start("Value", GetEffectPropertiesChangedAction(), true);
			NotifyStartPropertyChange();
		}

		/// <summary>
		/// Commits the entry opened at drag start and only then clears the flag, so the writes made
		/// during the drag have already joined that entry.
		/// </summary>
		private void redSliderThumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			History.Commit();
			this.isPartOfAction = false;
		}

		private void greenSliderThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			this.isPartOfAction = true;
			History.Start("Value", GetEffectPropertiesChangedAction(), true);
			NotifyStartPropertyChange();
		}

		private void greenSliderThumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			History.Commit();
			this.isPartOfAction = false;
		}

		private void blueSliderThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			this.isPartOfAction = true;
			History.Start("Value", GetEffectPropertiesChangedAction(), true);
			NotifyStartPropertyChange();
		}

		private void blueSliderThumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			History.Commit();
			this.isPartOfAction = false;
		}

		/// <summary>
		/// Only "Value" is forwarded, as "AutoBalanceValue"; notifications for other model property
		/// names are ignored.
		/// </summary>
		private void PropertyAutoBalance_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Value":
					OnPropertyChanged("AutoBalanceValue");
					break;
			}
		}

		/// <summary>
		/// Maps the red model's "Value" to "RedValue"; the green and blue handlers below do the
		/// same for their own names.
		/// </summary>
		private void PropertyRed_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Value":
					OnPropertyChanged("RedValue");
					break;
			}
		}

		private void PropertyGreen_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Value":
					OnPropertyChanged("GreenValue");
					break;
			}
		}

		private void PropertyBlue_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Value":
					OnPropertyChanged("BlueValue");
					break;
			}
		}
	}
}
