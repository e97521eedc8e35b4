/*
 * Shows an effect's bass setting as a decibel value while the effect stores it as a linear
 * amplification factor. The getter converts the stored factor to dB and the setter converts back,
 * each time the value is read or written. A direct edit records its own history entry. During a
 * slider drag, the drag-start handler opens a single entry, intermediate values are written
 * without recording, and drag completion commits. A listener on the amplification property
 * re-raises "Value" so bindings follow changes made elsewhere.
 */
using System;
using System.Windows;
using SelleVan.Common;
using SelleVan.Editing;
using System.ComponentModel;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
	public class BassLevelPropertyViewModel : PropertyBaseViewModel
	{
		private EffectItemViewModel effectItem;
		/// <summary>
		/// Written to the first effect property, a long, at construction; the second property, a
		/// double, holds the amplification edited here.
		/// </summary>
		private const int DEFAULT_CUTOFF_VALUE = 200;
		/// <summary>
		/// Slider bounds in dB: -9 dB is an amplification of about 0.355, and +9 dB about 2.818.
		/// </summary>
		private const double MIN_VALUE = -9.0d;
		private const double MAX_VALUE = 9.0d;

		/// <summary>
		/// Subscribes to the amplification property here and again on UI load; the load handler
		/// removes the handler before adding it, so it stays attached only once.
		/// </summary>
		public BassLevelPropertyViewModel(EffectItemViewModel effectItem, TreeViewItemViewModel propertyEffectItem)
			: base(propertyEffectItem)
		{
			this.effectItem = effectItem;
			// we  set the cutoff so that we keep it in the project file
			((FXPropertyLong)effectItem.EffectProperty.Properties[0]).Value = DEFAULT_CUTOFF_VALUE;
			((FXPropertyDouble)effectItem.EffectProperty.Properties[1]).PropertyChanged += AmplificationProperty_PropertyChanged;
		}

		public override string Name {
			get { return Strings.PropertyPaletteBassLevelPropertyName + " (dB):";	}
		}

		public double Min
		{
			get{return MIN_VALUE;}
		}

		public double Max
		{
			get{return MAX_VALUE;}
		}

		public double Value
		{
			// Reads in dB: a stored amplification of 2.0 gives about 6.02, and 1.0 gives 0.
			get
			{
				return RawValueConvertTo(((FXPropertyDouble)effectItem.EffectProperty.Properties[1]).Value);
			}
			set
			{
				// The comparison is made in dB, so rewriting the value the getter already returns
				// does nothing and adds no history entry.
				if(Value != value)
				{
					// isPartOfAction is true only between drag start and drag completion; then the
					// drag handlers own the history entry, and the whole drag becomes one undo
					// step.
					if (!isPartOfAction)
					{
						History.Start("Base Level", GetEffectPropertiesChangedAction(), true);
						NotifyStartPropertyChange();
					}
					((FXPropertyDouble)effectItem.EffectProperty.Properties[1]).Value = RawValueConvertBack(value);
					if (!isPartOfAction)
					{
						History.Commit();
					}
				}
			}
		}

		private void AmplificationProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Value":
					OnPropertyChanged("Value");
					break;
			}
		}

		/// <summary>
		/// Sets the flag before opening the entry so that the setter's writes during the drag join
		/// this entry rather than opening their own.
		/// </summary>
		private void OnValueEditorDragStarted(object sender, RoutedEventArgs e)
		{
			this.isPartOfAction = true;
			History.Start("Base Level", GetEffectPropertiesChangedAction(), true);
			NotifyStartPropertyChange();
		}

		private void OnValueEditorDragCompleted(object sender, RoutedEventArgs e)
		{
			History.Commit();
			this.isPartOfAction = false;
		}

		/// <summary>
		/// Convert the amplification to Decibels
		/// </summary>
		private static double RawValueConvertTo(double amplification)
		{
			// 20 * log10(a); an amplification of 0 gives negative infinity and a negative one
			// gives NaN.
			return 20.0 * Math.Log10(amplification);
		}

		/// <summary>
		/// Convert the value in Decibels to amplification
		/// </summary>
		private static double RawValueConvertBack(double bassLevel)
		{
			// Inverse of RawValueConvertTo: -6 dB gives 10^(-0.3), about 0.501.
			return Math.Pow(10.0, bassLevel / 20.0);
		}

		/// <summary>
		/// Removing before adding keeps one subscription when the constructor's handler is still
		/// attached or when the UI loads more than once.
		/// </summary>
		protected override void OnDataTypeUILoaded(object sender)
		{
			((FXPropertyDouble)effectItem.EffectProperty.Properties[1]).PropertyChanged -= AmplificationProperty_PropertyChanged;
			((FXPropertyDouble)effectItem.EffectProperty.Properties[1]).PropertyChanged += AmplificationProperty_PropertyChanged;
			var valueSlider = ((FrameworkElement)sender).FindName("ValueEditor") as ValueEditor;
			if (valueSlider != null)
			{
				valueSlider.PreValueEdit += this.OnPreValueEdit;
				valueSlider.ValueDragStarted += this.OnValueEditorDragStarted;
				valueSlider.ValueDragCompleted += this.OnValueEditorDragCompleted;
			}
		}

		/// <summary>
		/// Detaches the same handlers that the load step attached, the property listener included,
		/// so an unloaded view stops receiving Value notifications.
		/// </summary>
		protected override void OnDataTypeUIUnLoaded(object sender)
		{
			var valueSlider = ((FrameworkElement)sender).FindName("ValueEditor") as ValueEditor;
			if (valueSlider != null)
			{
				valueSlider.PreValueEdit -= this.OnPreValueEdit;
				valueSlider.ValueDragStarted -= this.OnValueEditorDragStarted;
				valueSlider.ValueDragCompleted -= this.OnValueEditorDragCompleted;
			}
			((FXPropertyDouble)effectItem.EffectProperty.Properties[1]).PropertyChanged -= AmplificationProperty_PropertyChanged;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
