using System;
using System.Windows.Controls;

namespace SelleVan.Common
{
    /// <summary>
    /// The preview's position slider. A small step (arrow keys or the small-step buttons) is not
    /// applied to the value here: it is reported through IncreaseSmall and DecreaseSmall, and the
    /// player steps one frame.
    /// </summary>
    public class PlayerSlider : Slider
    {
        public event EventHandler IncreaseSmall;

        public event EventHandler DecreaseSmall;

        protected override void OnIncreaseSmall()
        {
            EventHandler handler = IncreaseSmall;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            else
            {
                base.OnIncreaseSmall();
            }
        }

        protected override void OnDecreaseSmall()
        {
            EventHandler handler = DecreaseSmall;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            else
            {
                base.OnDecreaseSmall();
            }
        }
    }
}
