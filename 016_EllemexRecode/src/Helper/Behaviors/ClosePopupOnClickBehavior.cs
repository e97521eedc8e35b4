/*
 * Closes the ContextMenu that contains a button when that button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Ellemex.Recode.Helper.Behaviors
{
    class ClosePopupOnClickBehavior : System.Windows.Interactivity.Behavior<ButtonBase>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Click += AssociatedObject_Click;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Click -= AssociatedObject_Click;
            base.OnDetaching();
        }

        private void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            // Finds the nearest ContextMenu above the button. If the button is not inside one, the
            // click has no extra effect.
            ContextMenu contextMenu = UIHelper.Utils.FindAncestor<ContextMenu>(this.AssociatedObject);

            if (contextMenu != null)
            {
                contextMenu.IsOpen = false;
            }
        }
    }
}
