/*
 * A whole-number text box that keeps Text and its Value dependency property in step in both
 * directions. Each text change that parses as an int in the current culture sets Value, and each
 * Value change rewrites Text. The two paths do not loop, because each writes only when the other
 * side differs. Up and Down step Value by one.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelleVan.Common
{
    /// <summary>
    /// Text box for a whole number: typing a number sets Value, Up and Down step it by one.
    /// Text that is not a number leaves Value as it was.
    /// </summary>
    public class NumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(int), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public NumericUpDown()
        {
            // Matches the default Value 0. The TextChanged this raises parses to the same value
            // and sets nothing.
            Text = "0";
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown control = (NumericUpDown)d;
            string text = ((int)e.NewValue).ToString(CultureInfo.CurrentCulture);
            if (control.Text != text)
            {
                control.Text = text;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            int value;
            // Runs on every keystroke. Partial input such as "" or "-" fails to parse and leaves
            // Value as it was. Typing "12" sets Value to 1 and then to 12.
            if (int.TryParse(Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value) && value != Value)
            {
                Value = value;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                // Handled keeps the arrow key from reaching the text box as caret movement. The
                // new Value then rewrites Text through OnValueChanged.
                Value = Value + 1;
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                Value = Value - 1;
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
