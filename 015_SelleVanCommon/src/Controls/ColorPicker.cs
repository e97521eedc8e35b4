using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace SelleVan.Common
{
    /// <summary>
    /// Control whose template lets the user pick a colour; the pick is SelectedColor.
    /// The default template is a swatch of SelectedColor over three sliders, Red, Green and Blue.
    /// </summary>
    public class ColorPicker : Control
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.White, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public static readonly DependencyProperty RedProperty = RegisterComponent("Red");
        public static readonly DependencyProperty GreenProperty = RegisterComponent("Green");
        public static readonly DependencyProperty BlueProperty = RegisterComponent("Blue");

        /// <summary>
        /// True while SelectedColor hands its components to the sliders, so that they do not
        /// write a half-updated colour back.
        /// </summary>
        private bool _showingSelectedColor;

        static ColorPicker()
        {
            FrameworkElementFactory swatch = new FrameworkElementFactory(typeof(Border));
            swatch.SetValue(FrameworkElement.HeightProperty, 40.0);
            swatch.SetValue(Border.BorderBrushProperty, Brushes.Gray);
            swatch.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            swatch.SetBinding(Border.BackgroundProperty, new Binding("SelectedColor")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new ColorToBrushConverter()
            });

            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(FrameworkElement.MinWidthProperty, 256.0);
            panel.AppendChild(swatch);
            panel.AppendChild(CreateSlider("R", RedProperty));
            panel.AppendChild(CreateSlider("G", GreenProperty));
            panel.AppendChild(CreateSlider("B", BlueProperty));

            // Its own style key, so that no theme style for Control can replace this template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPicker), new FrameworkPropertyMetadata(typeof(ColorPicker)));
            TemplateProperty.OverrideMetadata(typeof(ColorPicker),
                new FrameworkPropertyMetadata(new ControlTemplate(typeof(ColorPicker)) { VisualTree = panel }));
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// The red component of SelectedColor, 0 to 255, for the template's slider.
        /// </summary>
        public double Red
        {
            get { return (double)GetValue(RedProperty); }
            set { SetValue(RedProperty, value); }
        }

        /// <summary>
        /// The green component of SelectedColor, 0 to 255, for the template's slider.
        /// </summary>
        public double Green
        {
            get { return (double)GetValue(GreenProperty); }
            set { SetValue(GreenProperty, value); }
        }

        /// <summary>
        /// The blue component of SelectedColor, 0 to 255, for the template's slider.
        /// </summary>
        public double Blue
        {
            get { return (double)GetValue(BlueProperty); }
            set { SetValue(BlueProperty, value); }
        }

        private static DependencyProperty RegisterComponent(string name)
        {
            // 255: the components of the default SelectedColor, white.
            return DependencyProperty.Register(name, typeof(double), typeof(ColorPicker),
                new FrameworkPropertyMetadata(255.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnComponentChanged));
        }

        /// <summary>
        /// A row of the template: the component's letter and a 0 to 255 slider bound two-way to it.
        /// </summary>
        private static FrameworkElementFactory CreateSlider(string label, DependencyProperty component)
        {
            FrameworkElementFactory letter = new FrameworkElementFactory(typeof(TextBlock));
            letter.SetValue(TextBlock.TextProperty, label);
            letter.SetValue(FrameworkElement.WidthProperty, 16.0);
            letter.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            letter.SetValue(DockPanel.DockProperty, Dock.Left);

            FrameworkElementFactory slider = new FrameworkElementFactory(typeof(Slider));
            slider.SetValue(RangeBase.MinimumProperty, 0.0);
            slider.SetValue(RangeBase.MaximumProperty, 255.0);
            slider.SetValue(RangeBase.SmallChangeProperty, 1.0);
            slider.SetValue(RangeBase.LargeChangeProperty, 16.0);
            slider.SetValue(Slider.TickFrequencyProperty, 1.0);
            slider.SetValue(Slider.IsSnapToTickEnabledProperty, true);
            slider.SetValue(Slider.AutoToolTipPlacementProperty, AutoToolTipPlacement.TopLeft);
            slider.SetBinding(RangeBase.ValueProperty, new Binding(component.Name)
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay
            });

            FrameworkElementFactory row = new FrameworkElementFactory(typeof(DockPanel));
            row.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 4, 0, 0));
            row.AppendChild(letter);
            row.AppendChild(slider);
            return row;
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker picker = (ColorPicker)d;
            Color color = (Color)e.NewValue;
            picker._showingSelectedColor = true;
            try
            {
                picker.Red = color.R;
                picker.Green = color.G;
                picker.Blue = color.B;
            }
            finally
            {
                picker._showingSelectedColor = false;
            }
        }

        /// <summary>
        /// A slider moved: SelectedColor takes the three components and keeps its alpha.
        /// </summary>
        private static void OnComponentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker picker = (ColorPicker)d;
            if (!picker._showingSelectedColor)
            {
                picker.SelectedColor = Color.FromArgb(picker.SelectedColor.A,
                    ToByte(picker.Red), ToByte(picker.Green), ToByte(picker.Blue));
            }
        }

        private static byte ToByte(double component)
        {
            return (byte)Math.Max(0, Math.Min(255, Math.Round(component)));
        }

        /// <summary>
        /// Paints the swatch: a Color as a SolidColorBrush.
        /// </summary>
        private class ColorToBrushConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return new SolidColorBrush((Color)value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
