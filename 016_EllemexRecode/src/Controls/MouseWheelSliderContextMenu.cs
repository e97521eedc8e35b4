using System.Windows.Controls;
using System.Windows.Input;

namespace Ellemex.Recode.Controls
{
    /// <summary>
    /// A context menu whose slider follows the mouse wheel anywhere over the menu.
    /// </summary>
    public class MouseWheelSliderContextMenu : ContextMenu
    {
        public Slider WheelControlledSlider { get; set; }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (WheelControlledSlider != null)
            {
                double step = WheelControlledSlider.SmallChange > 0 ? WheelControlledSlider.SmallChange : 0.05;
                WheelControlledSlider.Value += e.Delta > 0 ? step : -step;
                e.Handled = true;
            }
        }
    }
}
