using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelleVan.Common
{
    /// <summary>
    /// Control whose template lets the user pick a colour; the pick is SelectedColor.
    /// </summary>
    public class ColorPicker : Control
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.White, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }
    }
}
