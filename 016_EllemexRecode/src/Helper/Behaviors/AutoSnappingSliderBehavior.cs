/*
 * Snaps a Slider to configured values whenever its value moves within a threshold of one of them,
 * and can reset it on a double-click. SnapValues is parsed once, in OnAttached, into _snapValues.
 * ValueChanged and PreviewKeyUp both pass the current value to DoSliderAutoSnap. Holding Shift
 * turns snapping off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ellemex.Recode.Helper.Behaviors
{
	class AutoSnappingSliderBehavior : System.Windows.Interactivity.Behavior<Slider>
	{
		/// <summary>
		/// Value set by a double-click when DoubleClickResets is true. The default is 0.5.
		/// </summary>
		static readonly public DependencyProperty ResetValueProperty = DependencyProperty.Register("ResetValue", typeof(double), typeof(AutoSnappingSliderBehavior), new PropertyMetadata(0.5));
		static readonly public DependencyProperty SnapThresholdProperty = DependencyProperty.Register("SnapThreshold", typeof(double), typeof(AutoSnappingSliderBehavior), new PropertyMetadata(_defaultSnapThreshold));
		/// <summary>
		/// Comma-separated numbers written in invariant-culture format. The default empty string
		/// yields no snap points.
		/// </summary>
		static readonly public DependencyProperty SnapValuesProperty = DependencyProperty.Register("SnapValues", typeof(string), typeof(AutoSnappingSliderBehavior), new PropertyMetadata(""));
        static readonly public DependencyProperty DoubleClickResetsProperty = DependencyProperty.Register("DoubleClickResets", typeof(bool), typeof(AutoSnappingSliderBehavior), new PropertyMetadata(false));

        const double _defaultSnapThreshold = 0.03;

        /// <summary>
        /// Filled only by ParseSnapValues. A later change to SnapValues is not picked up until the
        /// behavior is attached again.
        /// </summary>
        private List<Double> _snapValues = new List<double>();

		public AutoSnappingSliderBehavior()
		{
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.MouseDoubleClick += AssociatedObject_MouseDoubleClick;
			AssociatedObject.PreviewKeyUp += AssociatedObject_PreviewKeyUp;
            AssociatedObject.ValueChanged += AssociatedObject_ValueChanged;

			// The SnapValues property is read here, so it must already be set when the behavior
			// attaches.
			this.ParseSnapValues();
        }

		protected override void OnDetaching()
		{
			AssociatedObject.MouseDoubleClick -= AssociatedObject_MouseDoubleClick;
			AssociatedObject.PreviewKeyUp -= AssociatedObject_PreviewKeyUp;
            AssociatedObject.ValueChanged -= AssociatedObject_ValueChanged;

			base.OnDetaching();
		}

		private void AssociatedObject_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
            Slider slider = sender as Slider;

            // A double-click does nothing unless DoubleClickResets is true.
            if (slider != null && this.DoubleClickResets)
            {
                slider.Value = this.ResetValue;
            }
		}

		private void AssociatedObject_PreviewKeyUp(object sender, KeyEventArgs e)
		{
            // After a key is released the current value is checked again, so keyboard steps can
            // also land on a snap point.
            DoSliderAutoSnap(this.AssociatedObject.Value);
        }

        private void AssociatedObject_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            DoSliderAutoSnap(e.NewValue);
        }

		private void ParseSnapValues()
		{
            this._snapValues.Clear();

			string snapValues = this.SnapValues;

			// NumberStyles.Float allows surrounding spaces, so "0.25, 0.5,x" gives 0.25 and 0.5.
			// The entry "x" fails to parse and is skipped, as is an empty entry.
			foreach (string value in snapValues.Split(','))
			{
				double snapValue = 0.0;

                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out snapValue))
				{
                    this._snapValues.Add(snapValue);
				}
			}
		}

		/// <summary>
		/// Walks the snap values in list order and applies the first one within SnapThreshold, then
		/// returns true. For example, with value 0.52, snap values 0.5 and threshold 0.03,
		/// |0.52-0.5| = 0.02 ≤ 0.03, so the value becomes 0.5. If nothing is close enough, or Shift
		/// is held, it returns false.
		/// </summary>
		private bool DoSliderAutoSnap(double value)
		{
			double snapValue;

			foreach (var item in this._snapValues)
			{
				snapValue = item;

				if (Math.Abs(value - snapValue) <= this.SnapThreshold &&  !Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
				{
					// Setting Value raises ValueChanged again, which re-enters this method; the
					// new value equals snapValue, so the snap settles there.
					this.AssociatedObject.Value = snapValue;
					return true;
				}
			}

			return false;
		}

		public double ResetValue
		{
			get { return (double)GetValue(ResetValueProperty); }
			set { SetValue(ResetValueProperty, value); }
		}

        public double SnapThreshold
		{
			get { return (double)GetValue(SnapThresholdProperty); }
			set { SetValue(SnapThresholdProperty, value); }
		}

		public string SnapValues
		{
			get { return (string)GetValue(SnapValuesProperty); }
			set { SetValue(SnapValuesProperty, value); }
		}

        public bool DoubleClickResets
        {
            get { return (bool)GetValue(DoubleClickResetsProperty); }
            set { SetValue(DoubleClickResetsProperty, value); }
        }
	}
}
