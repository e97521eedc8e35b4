using System;
using System.Linq;
using System.Windows;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Utilities.UndoRedo;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
	/// <summary>
	/// DoublePropertyViewModel
	/// </summary>
	public sealed class AudioLevelDoublePropertyViewModel : DoublePropertyViewModel
	{
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="property">Double type property</param>
		/// <param name="propertyEffectItem"> Parent Tree item</param>
		public AudioLevelDoublePropertyViewModel(FXPropertyDouble property, SelleVan.Common.TreeViewItemViewModel propertyEffectItem)
			: base(property, propertyEffectItem)
		{ }

		/// <summary>
		/// The minimum value
		/// </summary>
		public override double Min
		{
			get
			{
				return -999;
			}
		}

		/// <summary>
		/// The maximum value
		/// </summary>
		public override double Max
		{
			get
			{
				return 6;
			}
		}

		/// <summary>
		/// The level in dB between Min and Max
		/// </summary>
		public override double Value
		{
			get
			{
				return AmplificationToDB(((FXPropertyDouble)model).Value);
			}
			set
			{
				// Compared after the dB conversion and clamping, so a value outside the range that
				// clamps to the current level opens no undo step.
				if (Value != value)
				{
					if (!isPartOfAction)
					{
						History.Start("Value", GetEffectPropertiesChangedAction(), true);
						NotifyStartPropertyChange();
					}

					((FXPropertyDouble)model).Value = DBToAmplification(value);

					if (!isPartOfAction)
					{
						History.Commit();
					}
				}
			}
		}

		/// <summary>
		/// How the property displays itself
		/// </summary>
		public override string Name
		{
			get
			{
				return Strings.PropertyPaletteAudioLevelPropertyName + ":";
			}
		}

		private double AmplificationToDB(double amplification)
		{
			// Gain in dB is 20·log10(|amplification|); an amplification of 2 gives about 6.02 dB,
			// shown as the Max of 6. Zero gives negative infinity, which clamps to the -999 Min.
			double db = 20 * Math.Log10(Math.Abs(amplification));

            if (db < this.Min)
            {
                db = this.Min;
            }
            if (db > this.Max)
            {
                db = this.Max;
            }

			return db;
		}

		private double DBToAmplification(double db)
		{
			// Input is clamped to [-999, 6] dB before conversion, so the stored amplification
			// stays between 10^-49.95 and about 1.995.
			if (db < this.Min)
			{
				db = this.Min;
			}
			if (db > this.Max)
			{
				db = this.Max;
			}

			return Math.Pow(10, db / 20);
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// When the property UI is loaded.
		/// Loaded event bubbles up from the childred controls to the root container control.
		/// </summary>
		/// <param name="sender">The root container control</param>
		protected override void OnDataTypeUILoaded(object sender)
		{
			ValueEditor valueEditor = ((FrameworkElement)sender).FindName("ValueEditor") as ValueEditor;
			if (valueEditor != null)
			{
				valueEditor.PreValueEdit += new RoutedEventHandler(OnPreValueEdit);
				valueEditor.ValueDragStarted += new RoutedEventHandler(OnValueDragStarted);
				valueEditor.ValueDragCompleted += new RoutedEventHandler(OnValueDragCompleted);
			}
		}


		/// <summary>
		/// When the property UI is unloaded.
		/// Unloaded event bubbles up from the childred controls to the root container control.
		/// </summary>
		/// <param name="sender">The root container control</param>
		protected override void OnDataTypeUIUnLoaded(object sender)
		{
			ValueEditor valueEditor = ((FrameworkElement)sender).FindName("ValueEditor") as ValueEditor;
			if (valueEditor != null)
			{
				valueEditor.PreValueEdit -= new RoutedEventHandler(OnPreValueEdit);
				valueEditor.ValueDragStarted -= new RoutedEventHandler(OnValueDragStarted);
				valueEditor.ValueDragCompleted -= new RoutedEventHandler(OnValueDragCompleted);
			}
		}

		/// <summary>
		/// The preview edit occurs before editing actually starts. This event is raised on the root
		/// container control.
		/// </summary>
		/// <param name="sender">The root container control</param>
		/// <param name="e">Eventargs</param>
		protected override void OnPreValueEdit(object sender, RoutedEventArgs e)
		{
			if (!(sender is ValueEditor))
			{
				throw new System.NotSupportedException("sender must be ValueEditor control!");
			}

			// For Gain level property
			if (!EditingViewSolution.EditViewModel.IsEasyModeView
				&& LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.NVGainLevelValue, false, true) <= 0)
			{
				((ValueEditor)sender).ShouldStopValueEdit = true;
			}
		}

		private void OnValueDragStarted(object sender, RoutedEventArgs e)
		{
			this.isPartOfAction = true;
			// Unlike the other undo steps, this one is started with only a name and no
			// effect-changed action.
			this.History.Start("Value");
			NotifyStartPropertyChange();
		}

		private void OnValueDragCompleted(object sender, RoutedEventArgs e)
		{
			this.History.Commit();
			this.isPartOfAction = false;
		}
	}
}
