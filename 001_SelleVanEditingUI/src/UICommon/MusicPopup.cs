/*
 * A popup that picks its placement each time it opens: to the right of its target when
 * RegistryHelper reports left-handed use, otherwise to the left.
 */
using SelleVan.Common;
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SelleVan.EditingUI.UICommon
{
    public class MusicPopup : System.Windows.Controls.Primitives.Popup
    {
        public MusicPopup()
        {
            this.Opened += MusicPopup_Opened;
        }

        private void MusicPopup_Opened(object sender, EventArgs e)
        {
            this.Placement = RegistryHelper.IsLeftHanded() ? System.Windows.Controls.Primitives.PlacementMode.Right : System.Windows.Controls.Primitives.PlacementMode.Left;
        }
    }
}
