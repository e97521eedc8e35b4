using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ellemex.Recode.Controls
{
    /// <summary>
    /// Shows a time span of the trim tab (start, end, duration) in a text box; a typed time is
    /// taken on Enter or when the box loses focus.
    /// </summary>
    public class TimeSpanPicker : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(TimeSpan),
            typeof(TimeSpanPicker),
            new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private readonly TextBox _text = new TextBox();

        public TimeSpanPicker()
        {
            _text.Text = Format(Value);
            _text.LostFocus += delegate { TakeText(); };
            _text.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    TakeText();
                }
            };
            Content = _text;
        }

        public TimeSpan Value
        {
            get { return (TimeSpan)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimeSpanPicker)d)._text.Text = Format((TimeSpan)e.NewValue);
        }

        /// <summary>
        /// A time that does not parse puts the current value back into the box.
        /// </summary>
        private void TakeText()
        {
            TimeSpan value;
            if (TimeSpan.TryParse(_text.Text, CultureInfo.InvariantCulture, out value))
            {
                Value = value;
            }
            _text.Text = Format(Value);
        }

        private static string Format(TimeSpan value)
        {
            return value.ToString(@"hh\:mm\:ss\.fff", CultureInfo.InvariantCulture);
        }
    }
}
