/*
 * Binds a TextBox's tooltip to the box's own text and turns the tooltip on only when
 * UIHelper.Utils.CalculateIsTextTrimmed reports that the text is trimmed. The binding is made
 * once, in OnAttached. The check runs again on each text change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Ellemex.Recode.Helper.Behaviors
{
    class AutoTextboxTooltipBehavior : System.Windows.Interactivity.Behavior<TextBox>
    {
        Binding _binding;

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.TextChanged += AssociatedObject_TextChanged;

            _binding = new Binding("Text");
            _binding.Source = this.AssociatedObject;
            this.AssociatedObject.SetBinding(TextBox.ToolTipProperty, _binding);
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.TextChanged -= AssociatedObject_TextChanged;

            base.OnDetaching();
        }

        private void AssociatedObject_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The tooltip's enabled state is recomputed only here, so it reflects the text as of
            // the last edit.
            ToolTipService.SetIsEnabled(this.AssociatedObject, UIHelper.Utils.CalculateIsTextTrimmed<TextBox>(this.AssociatedObject, this.AssociatedObject.Text, false, 1.2));
        }
    }
}
