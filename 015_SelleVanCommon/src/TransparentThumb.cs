/*
 * Thumb whose left mouse-down is left unhandled after the base handling, so the event keeps
 * routing to ancestors.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace SelleVan.Common
{
    public class TransparentThumb : Thumb
    {
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            e.Handled = false;  //必须加上此句，否则TreeViewItem无法正常选择
        }
    }
}
