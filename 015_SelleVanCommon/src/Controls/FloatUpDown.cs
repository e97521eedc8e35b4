/*
 * A decimal-number text box whose Value is kept between 0 and MaxValue by coercion and shown in
 * Text with one decimal place. Typed text is read only when keyboard focus leaves. Text is then
 * rewritten from the resulting Value, so text that does not parse, or that coercion changed, is
 * replaced by the current value. Up and Down step Value by 0.1 before the text box handles the
 * key. A new MaxValue re-coerces Value, so lowering the limit can pull Value down.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelleVan.Common
{
    /// <summary>
    /// Text box for a decimal number between 0 and MaxValue: typing a number sets Value, Up and
    /// Down step it by one tenth. Values are kept within the range.
    /// </summary>
    public class FloatUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(FloatUpDown),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(double), typeof(FloatUpDown), new FrameworkPropertyMetadata(double.MaxValue, OnMaxValueChanged));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            FloatUpDown control = (FloatUpDown)d;
            // Clamps to 0..MaxValue: with MaxValue 10, 12.3 becomes 10 and -1 becomes 0. Max is
            // applied last, so a negative MaxValue still yields 0.
            return Math.Max(0d, Math.Min(control.MaxValue, (double)baseValue));
        }

        private static void OnMaxValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Re-runs CoerceValue so that the current Value obeys the new limit.
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FloatUpDown control = (FloatUpDown)d;
            // "0.0" rounds for display only: Value 2.345 shows "2.3". Losing focus parses that
            // text back, so Value then becomes 2.3.
            string text = ((double)e.NewValue).ToString("0.0", CultureInfo.CurrentCulture);
            if (control.Text != text)
            {
                control.Text = text;
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            double value;
            if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                Value = value;
            }
            // Called directly because setting an equal Value raises no change callback. With
            // MaxValue 10 and Value 10, typing "15" coerces back to 10 with no change, so without
            // this call "15" would stay in the box.
            OnValueChanged(this, new DependencyPropertyChangedEventArgs(ValueProperty, Value, Value));
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                // Handled keeps the text box from also moving the caret. Coercion stops the step
                // at either bound.
                Value = Value + 0.1;
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                Value = Value - 0.1;
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
